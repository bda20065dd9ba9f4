/*
 * Turns four vertices into an angular dimension: vertex 1 is the center, vertices 0 and 2 lie on
 * the two measured rays, and vertex 3 sets both the arc radius and the text position. RegenAll is
 * the central rebuild. It maps copies of the vertices into the object coordinate plane, measures
 * the swept angle in degrees, lets AlignText place the text, splits the arc around the text into
 * dimArc1 and dimArc2, and then refreshes the extension lines, arrows and bounds in that order.
 * Most editing and loading methods end in RegenAll. The drawing, culling, bounds and export
 * methods only read the cached arrays, or draw the named block instead while ownsBlock is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.CodeDom.Compiler;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using norvoTia.Interface;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using norvoTia.Professional.Misc;
using norvoTia.Constants;
using norvoTia.Main;

namespace norvoTia.Objects
{
    /// <summary>
    /// Holds the cached drawable state: extension line endpoints, the two arc point lists, the
    /// measured angle and two arrow objects, kept alongside the base dimension state. RegenAll
    /// rebuilds these from VertexList, so code that changes vertices without regenerating leaves
    /// them stale until the next rebuild.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdDimAngular : sdDimBase, IUnlitGeometry, IRegenAll, IDimExtension
    {
        /// <summary>
        /// Sets up two arrow objects bound to this dimension and the drawing area, empty arc lists
        /// and a zeroed scratch array. The drawable geometry stays empty until RegenAll runs with
        /// four vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdDimAngular(sdDrawArea d)
            : base(d)
        {
            arrowBlocks = new ArrowSymbols.Primary.DimensionArrow[2];
            arrowBlocks[0] = new ArrowSymbols.Primary.DimensionArrow(this, d);
            arrowBlocks[1] = new ArrowSymbols.Primary.DimensionArrow(this, d);

            // arcSegmentCount is the point count TryBuildArc writes into arcPoints, and RegenAll
            // divides each sweep by arcSegmentCount - 1, which gives 32 intervals. arcPoints is
            // sized with the same literal 33, so raising the count above the array length would
            // make the loop below throw IndexOutOfRangeException.
            arcSegmentCount = 33;
            extLine1Points = new Point3D[2];
            extLine2Points = new Point3D[2];

            dimArc1 = new Point3DList();
            dimArc2 = new Point3DList();


            arcPoints = new Point3D[33];
            textGapStart = new Point3D(0, 0, 0);
            textGapEnd = new Point3D(0, 0, 0);

            // Every slot holds a defined point before TryBuildArc or ApplyMatrix transforms the
            // array.
            for (var i = 0; i < arcSegmentCount; i++)
            {
                arcPoints[i] = new Point3D(0, 0, 0);
            }
        }

        /// <summary>
        /// LicenseManager.Validate throws a LicenseException when the attached provider grants no
        /// license. Because this is the static constructor, that failure surfaces as a
        /// TypeInitializationException on the first use of the type, and the type stays unusable
        /// for the rest of the application domain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdDimAngular()
        {
            LicenseManager.Validate(typeof(sdDimAngular));
        }

        #region IUnlitGeometry Members
        /// <summary>
        /// Passes the color on to the base, then lets the extension line color follow it only when
        /// that color is set ByLayer or ByBlock; an explicit extension line color is left alone.
        /// ExtLineColor returns dimStyleData's own sdColor object, which must be a reference type
        /// for this member assignment to compile, so the change lands in dimStyleData itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetColor2(Color c)
        {
            base.SetColor2(c);

            if ((ExtLineColor.ByColor == ByType.ByLayer) || (ExtLineColor.ByColor == ByType.ByBlock))
            {
                ExtLineColor.RGBColor = c;
            }
        }
        #endregion

        #region Protected DimAngular Specific Routines
        /// <summary>
        /// Rebuilds the text from the current ocsPoints without recomputing the arc. The text is
        /// aligned to the axes given by ocsPoints[2]/[3] and ocsPoints[0]/[3], filled with the
        /// angle or the override, and anchored at vertex 3. When either axis comes out NaN
        /// (coincident points), nothing is moved and isUpdating is cleared. That makes Draw and
        /// DrawBody skip the text and arcs, and the other draw paths skip the text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateText()
        {
            Point3D n2 = new Point3D(0, 0, 0);
            Point3D n1 = new Point3D(0, 0, 0);
            n2 = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            n1 = sdMath.Vector(ocsPoints[0], ocsPoints[3]);
            if ((!n2.IsNaN()) && (!n1.IsNaN()))
            {
                Text.SetOcsOrigin(new Point3D(0, 0, 0));
                Text.VertexList[0] = new Point3D(0, 0, 0);
                Text.AlignToAxis(n2, n1);
                // An empty override means the generated string: Prefix, the angle formatted with
                // precisionFormat, a fixed string-table entry, then Suffix. For example, 45.5 with
                // a "0.0" format and an empty prefix and suffix gives "45.5" followed by that
                // entry.
                if (TextOverride == "")
                {
                    Text.Text = Prefix + measuredAngle.ToString(precisionFormat) + Resources.StringTable.GetString2(16406) + Suffix;
                }
                else
                {
                    // With an override, the override string stays as the text. Only its first
                    // layout segment, when one exists, is replaced by the measurement scaled by
                    // LinearScale, and UpdateGeometry then rebuilds the text shape around the
                    // changed segment.
                    Text.Text = TextOverride;
                    layerLink = Text.TextLayout.GetFirstSegment();
                    if (layerLink != null)
                    {
                        layerLink.Text = FormatMeasurement(Measurement * LinearScale);
                        layerLink.TextObject.Text = layerLink.Text;
                        Text.UpdateGeometry();
                    }
                }
                // Set only after the text was aligned successfully; the draw methods check this
                // flag before drawing the text.
                isUpdating = true;
                Text.SetWorldVertex(0, VertexList[3]);
                Text.UpdateBounds();
            }
            else
            {
                isUpdating = false;
            }
        }

        /// <summary>
        /// Chooses the text height, direction and anchor, and writes the final text string. p1 and
        /// p2 are the two world-space points where the dimension arc meets a circle around vertex
        /// 3. Their chord gives the text direction when the style puts text above the line or
        /// aligned with it; otherwise the direction stays horizontal (1, 0, 0). Text.RegenAll at
        /// the end refreshes Text.BoundingCorners, which RegenAll reads right after this call to
        /// cut the text gap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AlignText(Point3D p1, Point3D p2)
        {
            // A zero style height falls back to the dimension style height scaled by OverallScale;
            // for example, 2.5 with OverallScale 4 gives 10.
            if (Text.CurrentStyle.Height == 0)
            {
                Text.TextHeight = dimStyleData.TextHeight * OverallScale;
            }
            else
            {
                Text.TextHeight = Text.CurrentStyle.Height;
            }
            var textDirection = new Point3D(1, 0, 0);
            var dimDirection = new Point3D(0, 0, 0);
            // Align Dimension text
            dimDirection = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            Text.VertexList[0] = new Point3D(0, 0, 0);
            if (dimStyleData.TextVerJust == DimTextVerJust.Above)
            {
                textDirection = sdMath.Vector(p1, p2);
            }
            else
            {
                if (dimStyleData.TextHorJust == DimTextHorJust.Align)
                {
                    textDirection = sdMath.Vector(p1, p2);
                }
            }
            // The cross product of the dimension direction and the text direction decides the
            // reading side. When its Y component is negative, the text direction is reversed,
            // which also reverses the cross product. This keeps the two directions handed to
            // AlignToAxis in one orientation whichever order p1 and p2 arrived in.
            var normal = new Point3D(0, 0, 0);
            dimDirection.Normalize();
            textDirection.Normalize();
            normal.crossProd(dimDirection, textDirection);
            normal.Normalize();
            // Normalizing a zero vector (p1 equal to p2, or no intersection found) yields NaN, so
            // the text falls back to the X axis here.
            if (textDirection.IsNaN())
            {
                textDirection = new Point3D(1, 0, 0);
            }

            var yAxis = new Point3D(0, 1, 0);
            var dot = sdMath.Dot(normal, yAxis);
            if (dot < 0)
                textDirection = textDirection.InverseVec();
            // Align Dimension text
            if ((!dimDirection.IsNaN()) && (!textDirection.IsNaN()))
            {
                Text.SetOcsOrigin(new Point3D(0, 0, 0));
                Text.AlignToAxis(dimDirection, textDirection);
                // Above placement lifts the anchor off the arc. The text's height edge
                // (Text.ocsPoints[3] to [1]) is shifted so it starts at vertex 3, and the anchor
                // is taken at the fraction Height / edge length along it. With an edge 10 long and
                // a text height of 2.5, the fraction is 0.25, so the anchor sits a quarter of the
                // way along that edge from vertex 3.
                if (dimStyleData.TextVerJust == DimTextVerJust.Above)
                {
                    var heightLine = new Line3D(Text.ocsPoints[3], Text.ocsPoints[1]); // 높이 , 넓이
                    var offset = VertexList[3] - Text.ocsPoints[3];
                    heightLine.Move(offset);
                    var heightFraction = Text.Height / heightLine.Length;
                    Text.VertexList[0] = heightLine.GetPoint(heightFraction);
                }
                else
                {
                    // Otherwise the text is anchored directly on vertex 3.
                    Text.SetWorldVertex(0, VertexList[3]);
                }
                if (TextOverride == "")
                {
                    Text.Text = Prefix + measuredAngle.ToString(precisionFormat) + Resources.StringTable.GetString2(16406) + Suffix;
                }
                else
                {
                    Text.Text = TextOverride;

                    // Same override handling as UpdateText, except that the first segment receives
                    // the unscaled angle.
                    layerLink = Text.TextLayout.GetFirstSegment();
                    if (layerLink != null)
                    {
                        layerLink.Text = FormatMeasurement(measuredAngle); //Real 값 (스케일은 별도), 
                        layerLink.TextObject.Text = layerLink.Text;
                        Text.UpdateGeometry();
                    }
                }
                isUpdating = true;
                Text.RegenAll();
            }
            else
            {
                isUpdating = false;
            }
        }

        /// <summary>
        /// Builds the frustum-culling shape from the text outline, both extension lines, every
        /// segment of each dimension arc and the arrow edges. Extension lines are added whatever
        /// the style's ExtLine1/ExtLine2 settings are. Each arc and its arrow are added only when
        /// DimLine1 or DimLine2 is set. DimLine1 pairs dimArc1 with arrowBlocks[1], and DimLine2
        /// pairs dimArc2 with arrowBlocks[0], the same pairing DrawDimLines uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCulling.FrustumCullShape CreateCullInfo()
        {
            var textCullInfo = Text.CreateCullInfo();
            var cullInfo = new FrustumCulling.FrustumCullShape();
            cullInfo.Lines.AddRange(textCullInfo.Lines);
            cullInfo.Lines.Add(new CullingLines.LineItem(extLine1Points[0], extLine1Points[1]));
            cullInfo.Lines.Add(new CullingLines.LineItem(extLine2Points[0], extLine2Points[1]));
            if (DimLine1)
            {
                // Count - 1 segments join consecutive points, so an arc with 0 or 1 points adds no
                // segment.
                for (var i = 0; i < (dimArc1.Count - 1); i++)
                {
                    cullInfo.Lines.Add(new CullingLines.LineItem(dimArc1[i], dimArc1[i + 1]));
                }
                arrowBlocks[1].ExportEdges(cullInfo);
            }
            if (DimLine2)
            {
                for (var i = 0; i < (dimArc2.Count - 1); i++)
                {
                    cullInfo.Lines.Add(new CullingLines.LineItem(dimArc2[i], dimArc2[i + 1]));
                }
                arrowBlocks[0].ExportEdges(cullInfo);
            }
            return cullInfo;
        }

        /// <summary>
        /// Recomputes the cached box and sphere from both arcs and the four vertices; text corners
        /// and arrows are not included here, while ExpandBounds does include them. With no vertices
        /// it returns early; any non-empty list must hold at least four, since indices 0 to 3 are
        /// read. The sphere is centered on the box middle, with its radius reaching the max corner:
        /// max (4, 2, 0) and min (0, 0, 0) give middle (2, 1, 0) and radius √5 ≈ 2.24.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            if (VertexList.Count == 0)
            {
                return;
            }
            var points = new Point3D[dimArc1.Count + dimArc2.Count + 4];
            var itemCount = 0;
            for (var i = 0; i < dimArc1.Count; i++)
            {
                points[itemCount++] = dimArc1[i];
            }
            for (var i = 0; i < dimArc2.Count; i++)
            {
                points[itemCount++] = dimArc2[i];
            }
            points[itemCount++] = VertexList[0];
            points[itemCount++] = VertexList[1];
            points[itemCount++] = VertexList[2];
            points[itemCount++] = VertexList[3];
            // Both corners start from the first collected point, so the box is seeded from real
            // data rather than from infinities.
            maxBoundPoint.x = points[0].x;
            maxBoundPoint.y = points[0].y;
            maxBoundPoint.z = points[0].z;
            minBoundPoint.x = points[0].x;
            minBoundPoint.y = points[0].y;
            minBoundPoint.z = points[0].z;
            var pointCount = points.Length;
            for (var i = 1; i < pointCount; i++)
            {
                if (maxBoundPoint.x < points[i].x)
                {
                    maxBoundPoint.x = points[i].x;
                }
                else if (minBoundPoint.x > points[i].x)
                {
                    minBoundPoint.x = points[i].x;
                }

                if (maxBoundPoint.y < points[i].y)
                {
                    maxBoundPoint.y = points[i].y;
                }
                else if (minBoundPoint.y > points[i].y)
                {
                    minBoundPoint.y = points[i].y;
                }

                if (maxBoundPoint.z < points[i].z)
                {
                    maxBoundPoint.z = points[i].z;
                }
                else if (minBoundPoint.z > points[i].z)
                {
                    minBoundPoint.z = points[i].z;
                }
            }
            middlePoint = maxBoundPoint.midPoint(minBoundPoint);
            BoundingSphereRadius = middlePoint.Distance(maxBoundPoint);
        }

        /// <summary>
        /// Registers the dimension as a single wire object in the draw lists; its text and arrows
        /// are not added separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawState.DrawLists p)
        {
            p.WireObjects.Add(this);
        }

        //HIT TEST  -----------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Intersect(Point3D p0, Point3D p1, ArrayList LineList, ref Point3D outP)
        {
            // Hit test for the segment p0–p1. Returns 2 when both endpoints fall inside the text's
            // four bounding corners (classification 1), 1 as soon as the segment crosses any line
            // in LineList, and 0 otherwise. Every LineList entry must be a Line3D, since a failed
            // "as" cast leaves null and the next member access throws. outP is written by each
            // intersection attempt: after a 0 result it holds the last attempt's output, and after
            // a 2 result it is unchanged.
            double outGamma, outBeta;
            var p0Class = sdMath.ClassifyPointInPolygon3D(p0, Text.BoundingCorners, 4);
            var p1Class = sdMath.ClassifyPointInPolygon3D(p1, Text.BoundingCorners, 4);
            if ((p0Class == 1) && (p1Class == 1))
            {
                return 2;
            }
            for (var i = 0; i < LineList.Count; i++)
            {
                var line = LineList[i] as Line3D;
                var hit = sdMath.SegmentIntersection3D(p0, p1, line.Start, line.End, out outP, out outGamma, out outBeta);
                if (hit)
                {
                    return 1;
                }
            }
            return 0;
        }
        //-------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ComputeExtLine(int vertexNum0, int vertexNum1, Point3D[] pLine)
        {
            // Builds a two-point extension line that starts at vertexNum0 and heads toward
            // vertexNum1. With no extension, both points are the raw vertices. Otherwise the end
            // is pushed past vertexNum1 by ExtLineExt, using the line parameter 1 + ExtLineExt /
            // length. For vertices (0, 0, 0) and (10, 0, 0) with ExtLineExt 2, the parameter is
            // 1.2 and the end is (12, 0, 0). A negative ExtLineExt shortens the line, and a
            // zero-length line makes the parameter infinite.
            if (ExtLineExt == 0)
            {
                pLine[0] = VertexList[vertexNum0];
                pLine[1] = VertexList[vertexNum1];
            }
            else
            {
                var extLine = new Line3D(VertexList[vertexNum0], VertexList[vertexNum1]);
                var dim = ExtLineExt / extLine.Length;
                dim++;
                var point = extLine.GetPoint(dim);
                pLine[0] = VertexList[vertexNum0];
                pLine[1] = point;
            }
        }

        /// <summary>
        /// Both extension lines start at an outer vertex (0 or 2) and run toward the center vertex
        /// 1. Their arrays are overwritten in place, so any translation Move applied to them is
        /// replaced at the next regeneration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnGeometryChanged2()
        {
            ComputeExtLine(0, 1, extLine1Points);
            ComputeExtLine(2, 1, extLine2Points);
        }

        /// <summary>
        /// Places both arrows from the current arcs. arrowBlocks[0] sits at the first point of
        /// dimArc1, aimed along the vector between its first two points; arrowBlocks[1] sits at the
        /// last point of dimArc2, aimed along its last segment. Both use the line color and
        /// ArrowSize scaled by OverallScale. An arc with two or fewer points leaves its arrow in
        /// its earlier configuration, so this must run after the arcs are rebuilt, as RegenAll
        /// does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateArrows()
        {
            var dimDirection = new Point3D(0, 0, 0);
            var arrowDirection = new Point3D(0, 0, 0);

            dimDirection = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            if (dimArc1.Count > 2)
            {
                arrowDirection = sdMath.Vector(dimArc1[1], dimArc1[0]);
                arrowBlocks[0].Configure(dimDirection, arrowDirection, dimArc1[0], LineColor.RGBColor,
                                         dimStyleData.ArrowSize * OverallScale);
            }
            if (dimArc2.Count > 2)
            {
                arrowDirection = sdMath.Vector(dimArc2[dimArc2.Count - 2], dimArc2[dimArc2.Count - 1]);
                arrowBlocks[1].Configure(dimDirection, arrowDirection, dimArc2[dimArc2.Count - 1], LineColor.RGBColor,
                                         dimStyleData.ArrowSize * OverallScale);
            }
        }

        /// <summary>
        /// The dimension is reported as one entity; its text and arrows are not listed on their
        /// own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectEntities(List<sdBase> col)
        {
            col.Add(this);
        }

        /// <summary>
        /// Regen and RegenAll do the same work, and RegenAll is what clears needsRegen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            RegenAll();
        }

        /// <summary>
        /// Full rebuild of the derived geometry from the four vertices; everything else reads what
        /// this leaves behind. The steps depend on each other: the angle must be known before the
        /// text can be measured, the text must be aligned before its corners can cut the arc gap,
        /// and the arcs must exist before the arrows and bounds are refreshed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            // With fewer than four vertices nothing is rebuilt, and needsRegen keeps its value.
            if (VertexList.Count < 4)
            {
                return;
            }
            // The vertices are copied and mapped back into the object coordinate plane, so the
            // angle math below can work in X and Y alone; Z is dropped from every direction
            // vector.
            var ocsMatrix = GetOCSMatrix();
            var inverse = new sdMatrix();
            inverse = ocsMatrix.Inverse();
            var startVec = new Point3D(0, 0, 0);
            var endVec = new Point3D(0, 0, 0);
            var projectVec = new Point3D(0, 0, 0);
            var source = new[]
                             {
                                 new Point3D(VertexList[0]),
                                 new Point3D(VertexList[1]),
                                 new Point3D(VertexList[2]),
                                 new Point3D(VertexList[3])
                             };
            inverse.TransFormPts(source, 4);
            var center = source[1];
            var direction = new Point3D(0, 0, 0);
            direction.X = source[0].X - center.X;
            direction.Y = source[0].Y - center.Y;
            direction.Z = 0;
            // FindAngle results are treated as degrees; the unwrapping below adds 360 whenever the
            // end ray's angle is smaller than the start's.
            var angle = sdMath.FindAngle(direction);
            direction.X = source[3].X - center.X;
            direction.Y = source[3].Y - center.Y;
            direction.Z = 0;
            var textAngle = sdMath.FindAngle(direction);
            direction.X = source[2].X - center.X;
            direction.Y = source[2].Y - center.Y;
            direction.Z = 0;
            var endAngle = sdMath.FindAngle(direction);
            var sweepStart = angle;
            var sweepEnd = endAngle;
            double step;
            var segmentCount = arcSegmentCount;
            var radius = source[1].Distance(source[3]);
            // Unwraps the sweep so it runs forward from the vertex 0 ray to the vertex 2 ray, and
            // moves the text angle into the same turn. For example, start 300, end 30 and text at
            // 10 become end 390 and text 370.
            if (endAngle < angle)
            {
                sweepEnd += 360.0;
            }
            if (endAngle < angle && textAngle < endAngle)
            {
                textAngle += 360.0;
            }
            // If the text ray lies between the two rays, the dimension measures that forward
            // sweep; otherwise it measures the other side and the step turns negative. With start
            // 30, end 120 and text at 60, the angle is 90 and the step 90 / 32 = 2.8125. With the
            // text at 200 instead, the angle is 360 − 90 = 270 and the step −270 / 32 = −8.4375.
            // The step's sign later sets the direction used by ArcSweep and BuildArcPoints.
            if (textAngle > sweepStart && textAngle < sweepEnd)
            {
                step = (sweepEnd - sweepStart) / (segmentCount - 1);
                measuredAngle = sweepEnd - sweepStart;
            }
            else
            {
                step = -(360.0 - (sweepEnd - sweepStart)) / (segmentCount - 1);
                measuredAngle = 360.0 - (sweepEnd - sweepStart);
            }
            // The old arc lists are emptied before the new ones are built. If neither angular type
            // below matches, they stay empty and no arc is drawn or culled.
            dimArc1.Clear();
            dimArc2.Clear();
            // A provisional string (the bare number, or the override) is set only so the text has
            // a width to measure; AlignText replaces it with the final string, including prefix
            // and suffix.
            if (TextOverride == "")
            {
                Text.Text = measuredAngle.ToString(precisionFormat);
            }
            else
            {
                Text.Text = TextOverride;
            }
            // The width is the distance between the first two bounding corners; a zero width
            // triggers one UpdateGeometry and a second measurement.
            var textWidth = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
            if (textWidth == 0)
            {
                Text.UpdateGeometry();
                textWidth = Text.BoundingCorners[0].Distance(Text.BoundingCorners[1]);
            }
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
            // Intersects the arc circle (center vertex 1, the arc radius) with a circle of the
            // text width around vertex 3. This gives the two arc points that lie one text width
            // from the text position. With radius 10 and width 4, both points are on the arc, each
            // 4 units from vertex 3, and their chord sets the text direction in AlignText.
            sdMath.circle_circle_intersection(source[1].X, source[1].Y, radius, source[3].X, source[3].Y, textWidth, ref x1, ref y1,
                                              ref x2, ref y2);
            var point3d = new Point3D(x1, y1, 0);
            var point3d2 = new Point3D(x2, y2, 0);
            // AlignText works against world-space vertices, so the two points are mapped back out
            // of the plane first.
            ocsMatrix.TransFormPts(ref point3d);
            ocsMatrix.TransFormPts(ref point3d2);
            AlignText(point3d, point3d2);
            // The center is mapped to world space and reduced by its own OCS offset. This adjusted
            // center is what gets added to every arc point after the arcs are mapped out of the
            // plane below.
            ocsMatrix.TransFormPts(ref center);
            var planeOffset = GetOcsOffset(center);
            center.X -= planeOffset.X;
            center.Y -= planeOffset.Y;
            center.Z -= planeOffset.Z;
            // The text corners are taken into the plane so they can be intersected with the arc
            // circle in the same 2D coordinates as the angles.
            var corners = new Point3D[4];
            corners[0] = Text.BoundingCorners[0];
            corners[1] = Text.BoundingCorners[1];
            corners[2] = Text.BoundingCorners[2];
            corners[3] = Text.BoundingCorners[3];
            inverse.TransFormPts(corners);
            // The reduced width is used only by the fallback gap below; a width of 6 gives a gap
            // circle of radius 2 around vertex 3.
            textWidth /= 3;
            var gapPoints = new Point3DList();
            // With text above the line, the gap collapses to the single point vertex 3, so the two
            // arc pieces meet there and the arc runs on under the text.
            if (dimStyleData.TextVerJust == DimTextVerJust.Above)
            {
                gapPoints.Add(source[3]);
                gapPoints.Add(source[3]);
            }
            else
            {
                AddTextGapPoints(source[1], radius, gapPoints, corners);
            }
            // Exactly two crossings between the arc circle and the text box edges define the gap.
            // Any other count falls back to the narrower circle-based gap around vertex 3.
            if (gapPoints.Count == 2)
            {
                x1 = gapPoints[0].x;
                y1 = gapPoints[0].y;
                x2 = gapPoints[1].x;
                y2 = gapPoints[1].y;
            }
            else
            {
                sdMath.circle_circle_intersection(source[1].X, source[1].Y, radius, source[3].X, source[3].Y, textWidth, ref x1, ref y1,
                                                  ref x2, ref y2);
            }
            var gapStart = new Point3D(x1, y1, 0);
            var gapEnd = new Point3D(x2, y2, 0);
            // The gap ends are stored here in plane coordinates and mapped to world space at the
            // end of the rebuild.
            textGapStart = gapStart;
            textGapEnd = gapEnd;
            var gapStartVec = gapStart - source[1];
            var gapEndVec = gapEnd - source[1];
            var gapStartAngle = sdMath.FindAngle(gapStartVec);
            var gapEndAngle = sdMath.FindAngle(gapEndVec);
            // For the normal type, the dimension can measure any of the four sectors formed by the
            // two lines, chosen by where vertex 3 lies. The ray pair is tried as given, then with
            // the vertex 2 ray reversed, then with both reversed, then with the vertex 0 ray
            // reversed; the first pair that encloses the vertex 3 direction is kept.
            // IsAngleInsideFirst only tests, while TryBuildArc also overwrites measuredAngle and
            // arcPoints on success. If no pair passes, the last tried pair stays in startVec and
            // endVec.
            if (DimAngType == DimAngularType.normal)
            {
                var pairFound = false;
                projectVec = sdMath.Vector(source[3], source[1]);
                startVec = sdMath.Vector(source[0], source[1]);
                endVec = sdMath.Vector(source[2], source[1]);
                if (IsAngleInsideFirst(startVec, endVec, projectVec))
                {
                    pairFound = true;
                }
                if (!pairFound)
                {
                    startVec = sdMath.Vector(source[0], source[1]);
                    endVec = sdMath.Vector(source[2], source[1]);
                    endVec.X = -endVec.X;
                    endVec.Y = -endVec.Y;
                    endVec.Z = -endVec.Z;
                    if (TryBuildArc(startVec, endVec, projectVec))
                    {
                        pairFound = true;
                    }
                }
                if (!pairFound)
                {
                    startVec = sdMath.Vector(source[0], source[1]);
                    endVec = sdMath.Vector(source[2], source[1]);
                    startVec.X = -startVec.X;
                    startVec.Y = -startVec.Y;
                    startVec.Z = -startVec.Z;
                    endVec.X = -endVec.X;
                    endVec.Y = -endVec.Y;
                    endVec.Z = -endVec.Z;
                    if (TryBuildArc(startVec, endVec, projectVec))
                    {
                        pairFound = true;
                    }
                }
                if (!pairFound)
                {
                    startVec = sdMath.Vector(source[0], source[1]);
                    endVec = sdMath.Vector(source[2], source[1]);
                    startVec.X = -startVec.X;
                    startVec.Y = -startVec.Y;
                    startVec.Z = -startVec.Z;
                    if (TryBuildArc(startVec, endVec, projectVec))
                    {
                        pairFound = true;
                    }
                }
                // The sweep and its direction are recomputed from the chosen rays in the same way
                // as above, because reversing a ray moves an end of the range.
                var firstAngle = sdMath.FindAngle(startVec);
                var projectAngle = sdMath.FindAngle(projectVec);
                var lastAngle = sdMath.FindAngle(endVec);
                sweepStart = firstAngle;
                sweepEnd = lastAngle;
                if (lastAngle < firstAngle)
                {
                    sweepEnd += 360.0;
                }
                if (lastAngle < firstAngle && projectAngle < lastAngle)
                {
                    projectAngle += 360.0;
                }
                if (projectAngle > sweepStart && projectAngle < sweepEnd)
                {
                    step = (sweepEnd - sweepStart) / (segmentCount - 1);
                }
                else
                {
                    step = -(360.0 - (sweepEnd - sweepStart)) / (segmentCount - 1);
                }
                // ArcSweep measures how far each gap end lies from the first ray in the travel
                // direction; the nearer end closes dimArc1 and the farther one opens dimArc2. With
                // the first ray at 0, a positive step and gap ends at 50 and 40, the sweeps are 50
                // and 40. So dimArc1 runs from 0 to 40, and dimArc2 runs from 50 to the last ray.
                if (ArcSweep(firstAngle, gapStartAngle, step) <= ArcSweep(firstAngle, gapEndAngle, step))
                {
                    dimArc1 = BuildArcPoints(firstAngle, gapStartAngle, radius, step);
                    dimArc2 = BuildArcPoints(gapEndAngle, lastAngle, radius, step);
                }
                else
                {
                    dimArc1 = BuildArcPoints(firstAngle, gapEndAngle, radius, step);
                    dimArc2 = BuildArcPoints(gapStartAngle, lastAngle, radius, step);
                }
            }
            else if (DimAngType == DimAngularType.ThreePoint)
            {
                // The three-point type uses the raw vertex 0 and vertex 2 angles and the step from
                // the first sweep test, with no sector search; the gap split follows the same
                // nearest-end rule.
                if (ArcSweep(angle, gapStartAngle, step) <= ArcSweep(angle, gapEndAngle, step))
                {
                    dimArc1 = BuildArcPoints(angle, gapStartAngle, radius, step);
                    dimArc2 = BuildArcPoints(gapEndAngle, endAngle, radius, step);
                }
                else
                {
                    dimArc1 = BuildArcPoints(angle, gapEndAngle, radius, step);
                    dimArc2 = BuildArcPoints(gapStartAngle, endAngle, radius, step);
                }
            }
            // The arcs were generated around the plane origin, so each one is mapped out of the
            // plane and then shifted by the adjusted center.
            if (dimArc1.Count > 0)
            {
                ocsMatrix.TransFormPts(dimArc1, dimArc1.Count);
                for (var i = 0; i < dimArc1.Count; i++)
                {
                    dimArc1[i] += center;
                }
            }
            if (dimArc2.Count > 0)
            {
                ocsMatrix.TransFormPts(dimArc2, dimArc2.Count);
                for (var i = 0; i < dimArc2.Count; i++)
                {
                    dimArc2[i] += center;
                }
            }
            ocsMatrix.TransFormPts(ref textGapStart);
            ocsMatrix.TransFormPts(ref textGapEnd);
            // Order matters: the extension lines depend only on vertices, but UpdateArrows needs
            // the new arc ends and UpdateBounds reads the new arc points. Clearing ownsBlock
            // afterwards makes later draws use this rebuilt geometry instead of the named block.
            OnGeometryChanged2();
            UpdateArrows();
            UpdateBounds();
            ownsBlock = false;
            needsRegen = false;
        }

        /// <summary>
        /// Draws the dimension with per-part colors. While ownsBlock is set and a block name
        /// exists, the named block is drawn instead, under a matrix built from the direction
        /// between ocsPoints[2] and ocsPoints[3], and the method returns; PushMatrix and PopMatrix
        /// keep that matrix out of later drawing. With ownsBlock set but no name, RegenAll runs
        /// first, which clears ownsBlock. The color is set before the block lookup, so a missing
        /// block still changes the current color.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawDimension(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    var block = Document.Blocks.Blocks[blockName] as sdBlock;
                    render.Set2DColor(LineColor._colorOgl);
                    if (block != null)
                    {
                        var normal = ocsPoints[2] - ocsPoints[3];
                        normal.Normalize();
                        var blockMatrix = new sdMatrix();
                        sdMath.GetMatrixDxf(normal, blockMatrix);
                        render.PushMatrix();
                        render.MultMatrix44(blockMatrix.mat);
                        block.DrawColored(true);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }

            // Everything below needs the four-vertex geometry, and the text is drawn only while
            // isUpdating is set. Text colored ByBlock is drawn in the dimension's line color; for
            // any other setting, DrawTextBody handles the text color.
            if (VertexList.Count == 4)
            {
                if (isUpdating)
                {
                    if (TextColor.ByColor == ByType.ByBlock)
                    {
                        render.Set2DColor(LineColor._colorOgl);
                        Text.DrawColored(false);
                    }
                    else
                    {
                        Text.DrawTextBody(render, true);
                    }
                }
                // Extension and dimension lines each take their style color, or the entity line
                // color when the style says ByBlock; the text frame reuses whichever color was set
                // last.
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                {
                    render.Set2DColor(LineColor._colorOgl);
                }
                else
                {
                    render.Set2DColor(dimStyleData.ExtLineColor._colorOgl);
                }
                if (dimStyleData.ExtLine1)
                {
                    render.DrawLine(extLine1Points, false);
                }
                if (dimStyleData.ExtLine2)
                {
                    render.DrawLine(extLine2Points, false);
                }
                if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                {
                    render.Set2DColor(LineColor._colorOgl);
                }
                else
                {
                    render.Set2DColor(dimStyleData.DimLineColor._colorOgl);
                }
                DrawDimLines(render);
                if (dimStyleData.TextFrame)
                {
                    render.DrawLineLoop(Text.BoundingCorners);
                }
            }
        }
        /// <summary>
        /// Adds to gapPoints every crossing of the circle (center newMiddle, radius dist) with the
        /// closed outline of vertexList. The loop covers edges 0–1, 1–2 and 2–3, and the last call
        /// closes edge 3–0. Because that closing edge indexes 3 and 0 directly, the array must hold
        /// the four corners in order. Nothing is added when the text sits above the line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddTextGapPoints(Point3D newMiddle, double dist, Point3DList gapPoints, Point3D[] vertexList)
        {
            if (dimStyleData.TextVerJust == DimTextVerJust.Above)
            {
                return;
            }
            for (var i = 0; i < (vertexList.Length - 1); i++)
            {
                sdMath.AddCircleIntersections(vertexList[i], vertexList[i + 1], newMiddle, dist, true, gapPoints);
            }
            sdMath.AddCircleIntersections(vertexList[3], vertexList[0], newMiddle, dist, true, gapPoints);
        }

        /// <summary>
        /// Variant of DrawDimension that passes boundsphere on to the text. The block path looks
        /// the block up with Find and sets a color only when drawColor is true. In color mode,
        /// extension lines, text (in the style's text color) and dimension lines each get their own
        /// color, and the dimension lines are drawn even when isUpdating is clear. In monochrome
        /// mode nothing sets a color, and both the dimension lines and the wireframe text depend on
        /// isUpdating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWithBounds(IRenderer render, bool drawColor, double boundsphere, double textsize)
        {
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    var block = Document.Blocks.Find(blockName);

                    if (block != null)
                    {
                        if (drawColor)
                        {
                            render.Set2DColor(LineColor._colorOgl);
                        }
                        var normal = ocsPoints[2] - ocsPoints[3];
                        normal.Normalize();
                        var blockMatrix = new sdMatrix();
                        sdMath.GetMatrixDxf(normal, blockMatrix);
                        render.PushMatrix();
                        render.MultMatrix44(blockMatrix.mat);
                        block.DrawColored(drawColor);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }

            if (drawColor)
            {
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                {
                    render.Set2DColor(LineColor._colorOgl);
                }
                else
                {
                    render.Set2DColor(dimStyleData.ExtLineColor._colorOgl);
                }
                if (dimStyleData.ExtLine1)
                    render.DrawLine(extLine1Points, false);
                if (dimStyleData.ExtLine2)
                    render.DrawLine(extLine2Points, false);
                if (isUpdating)
                {
                    var color = new float[4];
                    dimStyleData.TextColor.WriteComponents(ref color);
                    render.Set2DColor(color);
                    Text.DrawWithDetail(render, boundsphere, 1000, false);
                }
                if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                {
                    render.Set2DColor(LineColor._colorOgl);
                }
                else
                {
                    render.Set2DColor(dimStyleData.DimLineColor._colorOgl);
                }
                DrawDimLines(render);
            }
            else
            {
                if (dimStyleData.ExtLine1)
                    render.DrawLine(extLine1Points, false);
                if (dimStyleData.ExtLine2)
                    render.DrawLine(extLine2Points, false);
                if (isUpdating)
                {
                    DrawDimLines(render);
                    Text.DrawWireframe();
                }
            }
        }

        /// <summary>
        /// Computes bounds of the vertices and both arcs after transforming them by mat, returning
        /// the box middle and the distance to its max corner. It also stores that transformed box
        /// in maxBoundPoint and minBoundPoint, so the cached box reflects mat until UpdateBounds
        /// runs again. TextLen is left untouched, and text corners are not included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            if (VertexList.Count == 0)
            {
                return;
            }
            var allPoints = new Point3DList(VertexList);
            allPoints.AddRange(dimArc1);
            allPoints.AddRange(dimArc2);
            mat.TransFormPts(allPoints, allPoints.Count);
            maxBoundPoint = allPoints[0];
            minBoundPoint = allPoints[0];
            var pointArray = allPoints._array;
            var pointCount = allPoints.Count;
            for (var i = 1; i < pointCount; i++)
            {
                if (maxBoundPoint.x < pointArray[i].x)
                {
                    maxBoundPoint.x = pointArray[i].x;
                }
                else if (minBoundPoint.x > pointArray[i].x)
                {
                    minBoundPoint.x = pointArray[i].x;
                }
                if (maxBoundPoint.y < pointArray[i].y)
                {
                    maxBoundPoint.y = pointArray[i].y;
                }
                else if (minBoundPoint.y > pointArray[i].y)
                {
                    minBoundPoint.y = pointArray[i].y;
                }
                if (maxBoundPoint.z < pointArray[i].z)
                {
                    maxBoundPoint.z = pointArray[i].z;
                }
                else if (minBoundPoint.z > pointArray[i].z)
                {
                    minBoundPoint.z = pointArray[i].z;
                }
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }

        /// <summary>
        /// Draws each arc and its arrow when its flag is set, drawing all lines before any arrow.
        /// DimLine1 goes with dimArc1 and arrowBlocks[1], and DimLine2 with dimArc2 and
        /// arrowBlocks[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawDimLines(IRenderer render)
        {
            if (DimLine1)
            {
                render.DrawLine(dimArc1, false);
            }
            if (DimLine2)
            {
                render.DrawLine(dimArc2, false);
            }
            if (DimLine1)
            {
                arrowBlocks[1].DrawInsert(render, false); //화살표 출력 
            }
            if (DimLine2)
            {
                arrowBlocks[0].DrawInsert(render, false);
            }
        }

        /// <summary>
        /// Body-drawing variant: draws the same arcs but calls HideInsert on the paired arrow
        /// instead of drawing it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawDimLinesWithArrows(IRenderer render, bool ignored)
        {
            if (DimLine1)
            {
                render.DrawLine(dimArc1, false);
                arrowBlocks[1].HideInsert(render);
            }
            if (DimLine2)
            {
                render.DrawLine(dimArc2, false);
                arrowBlocks[0].HideInsert(render);
            }
        }
        #endregion

        #region Intersection Results Routines

        /// <summary>
        /// Tests, without side effects, whether the project ray lies within the signed turn from
        /// start to end. Both turns are measured from the start ray's angle, and a negative turn
        /// flips the range. Example: a start at 10 with a turn of 80 to end gives the range 10 to
        /// 90, and a turn of 30 to project gives 40, which is inside. With turns of −80 and −30,
        /// the range is −70 to 10 and project lands at −20, also inside. Equality at either end
        /// counts as inside.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsAngleInsideFirst(Point3D start, Point3D end, Point3D project)
        {
            var angle = sdMath.FindAngle(start);
            double projectAngle;
            var angle2 = sdMath.GetAngle(new Point3D(start), new Point3D(end));
            double rangeStart;
            double rangeEnd;
            var projectSweep = sdMath.GetAngle(new Point3D(start), new Point3D(project));
            if (angle2 > 0)
            {
                rangeStart = angle;
                rangeEnd = angle + angle2;
            }
            else
            {
                rangeStart = angle + angle2;
                rangeEnd = angle;
            }
            projectAngle = angle + projectSweep;
            if ((projectAngle >= rangeStart) && (projectAngle <= rangeEnd))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Runs the same test as IsAngleInsideFirst. On success it also sets measuredAngle to the
        /// range width and fills arcPoints with arcSegmentCount points on a circle whose radius is
        /// the length of project. Those points are mapped by the inverse OCS matrix and shifted by
        /// vertex 1, and the method returns true. On failure nothing is changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryBuildArc(Point3D start, Point3D end, Point3D project)
        {
            var angle = sdMath.FindAngle(start);
            double projectAngle;
            var angle2 = sdMath.GetAngle(new Point3D(start), new Point3D(end));
            double rangeStart;
            double rangeEnd;
            var projectSweep = sdMath.GetAngle(new Point3D(start), new Point3D(project));
            if (angle2 > 0)
            {
                rangeStart = angle;
                rangeEnd = angle + angle2;
            }
            else
            {
                rangeStart = angle + angle2;
                rangeEnd = angle;
            }
            projectAngle = angle + projectSweep;
            if ((projectAngle >= rangeStart) && (projectAngle <= rangeEnd))
            {
                measuredAngle = Math.Abs(rangeEnd - rangeStart);
                var radius = sdMath.Magnitude(project);
                sdMath.FillArcPoints(rangeStart, rangeEnd, radius, arcSegmentCount, arcPoints);
                var inverse = new sdMatrix();
                var ocsMatrix = GetOCSMatrix();
                inverse = ocsMatrix.Inverse();
                inverse.TransFormPts(arcPoints, arcSegmentCount);
                var middle = VertexList[1];
                for (var i = 0; i < arcSegmentCount; i++)
                {
                    arcPoints[i].X += middle.X;
                    arcPoints[i].Y += middle.Y;
                    arcPoints[i].Z += middle.Z;
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Copy routines

        /// <summary>
        /// Sets the XOR color from the line color, then draws the full dimension through
        /// DrawDimension.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(LineColor._colorOgl);
            DrawDimension(render);
        }

        #endregion

        #region Render Routines

        /// <summary>
        /// Plain draw with no color changes, text frame or block handling. It draws the extension
        /// lines per the style flags, then the arcs, arrows and text only while isUpdating is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            if (VertexList.Count == 4)
            {
                if (dimStyleData.ExtLine1)
                {
                    render.DrawLine(extLine1Points, false);
                }
                if (dimStyleData.ExtLine2)
                {
                    render.DrawLine(extLine2Points, false);
                }
                if (isUpdating)
                {
                    DrawDimLines(render);
                    Text.Draw(render);
                }
            }
        }

        /// <summary>
        /// Body draw: a block owned by the dimension is drawn uncolored and without the plane
        /// matrix DrawDimension applies. Otherwise it draws the extension lines, the arcs with
        /// hidden arrows and the text body, the last two only while isUpdating is set. With
        /// ownsBlock set but no name, this path does not regenerate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            if (Frozen)
            {
                return;
            }
            if (ownsBlock && blockName != "")
            {
                var block = Document.Blocks.Find(blockName);
                if (block != null)
                {
                    block.DrawColored(false);
                }
                return;
            }
            if (VertexList.Count == 4)
            {
                if (dimStyleData.ExtLine1)
                {
                    render.DrawLine(extLine1Points, false);
                }
                if (dimStyleData.ExtLine2)
                {
                    render.DrawLine(extLine2Points, false);
                }
                if (isUpdating)
                {
                    DrawDimLinesWithArrows(render, false);
                    Text.DrawBody(render);
                }
            }
        }

        /// <summary>
        /// Highlight, wireframe and shaded rendering all go through DrawFrame to DrawDimension, so
        /// they show the same colored geometry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            DrawFrame(render);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            var render = document.Renderer;
            DrawFrame(render);
        }

        /// <summary>
        /// Unlike DrawWireframe and DrawHighlight, shaded rendering first asks IsVisibleIn and
        /// draws nothing for a renderer in which this entity is not visible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            if (!IsVisibleIn(render))
            {
                return;
            }
            DrawFrame(render);
        }

        /// <summary>
        /// Mirrors DrawDimension, but sets colors with SetXORBackgroundColor and renders the text
        /// through RenderGeometry; it checks IsVisibleIn instead of Frozen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (!IsVisibleIn(render))
            {
                return;
            }
            if (ownsBlock)
            {
                if (blockName != "")
                {
                    var block = Document.Blocks.Blocks[blockName] as sdBlock;
                    render.SetXORBackgroundColor(LineColor._colorOgl);
                    if (block != null)
                    {
                        var normal = ocsPoints[2] - ocsPoints[3];
                        normal.Normalize();
                        var blockMatrix = new sdMatrix();
                        sdMath.GetMatrixDxf(normal, blockMatrix);
                        render.PushMatrix();
                        render.MultMatrix44(blockMatrix.mat);
                        block.DrawColored(true);
                        render.PopMatrix();
                    }
                    return;
                }
                RegenAll();
            }
            if (VertexList.Count == 4)
            {
                if (dimStyleData.ExtLineColor.ByColor == ByType.ByBlock)
                {
                    render.SetXORBackgroundColor(LineColor._colorOgl);
                }
                else
                {
                    render.SetXORBackgroundColor(dimStyleData.ExtLineColor._colorOgl);
                }
                if (dimStyleData.ExtLine1)
                {
                    render.DrawLine(extLine1Points, false);
                }
                if (dimStyleData.ExtLine2)
                {
                    render.DrawLine(extLine2Points, false);
                }
                if (isUpdating)
                {
                    Text.RenderGeometry(render);
                }
                if (dimStyleData.DimLineColor.ByColor == ByType.ByBlock)
                {
                    render.SetXORBackgroundColor(LineColor._colorOgl);
                }
                else
                {
                    render.SetXORBackgroundColor(dimStyleData.DimLineColor._colorOgl);
                }
                DrawDimLines(render);
                if (dimStyleData.TextFrame)
                {
                    render.DrawLineLoop(Text.BoundingCorners);
                }
            }
        }
        #endregion

        #region Draw Helper

        /// <summary>
        /// Returns points along an arc of radius r starting at theta0 in degrees. theta1 is
        /// unwrapped so the forward sweep is non-negative, and a negative dim switches to the
        /// complementary sweep in the other direction. Example: 350 to 20 becomes 350 to 380, a
        /// sweep of 30, or −330 when dim is negative. GenerateArcPoints receives the fixed value 20
        /// here, not arcSegmentCount.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DList BuildArcPoints(double theta0, double theta1, double r, double dim)
        {
            if (theta1 < theta0)
            {
                theta1 += 360;
            }
            var sweep = (theta1 - theta0);
            if (dim < 0)
            {
                sweep = -(360 - sweep);
            }
            return sdMath.GenerateArcPoints(theta0, sweep, r, 20);
        }

        /// <summary>
        /// Passes the range straight to GenerateArcPointsRange, with none of the unwrapping
        /// BuildArcPoints does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Point3DList BuildCirclePoints(double theta0, double theta1, double r, double dim)
        {
            return sdMath.GenerateArcPointsRange(theta0, theta1, r, 20);
        }

       
        /// <summary>
        /// Returns how far v1 lies from v0 when travelling in the direction given by the sign of
        /// dim; for inputs within one turn, the result lies between 0 and 360 degrees. Example:
        /// from 10 to 350 the forward distance is 340, and with a negative dim it is 20. RegenAll
        /// compares two such distances to find which gap end is met first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double ArcSweep(double v0, double v1, double dim)
        {
            if (v1 < v0)
            {
                v1 += 360;
            }
            var sweep = v1 - v0;

            if (dim < 0)
            {
                sweep = 360 - sweep;
            }
            return sweep;
        }

        /// <summary>
        /// Draws a single line between two given points as a two-point list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawSegment(Point3D point0, Point3D point1, IRenderer render)
        {
            var segment = new Point3DList();
            segment.Add(point0);
            segment.Add(point1);
            render.DrawLine(segment, false);
        }

        /// <summary>
        /// Same as DrawSegment, but for two vertices picked by index; both indices must be within
        /// VertexList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexSegment(int index0, int index1, IRenderer render)
        {
            var segment = new Point3DList();
            segment.Add(VertexList[index0]);
            segment.Add(VertexList[index1]);
            render.DrawLine(segment, false);
        }

        /// <summary>
        /// Frozen is checked here before DrawDimension, which checks it again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawFrame(IRenderer render)
        {
            if (Frozen)
            {
                return;
            }
            DrawDimension(render);
        }
        #endregion

        #region Virtual routines
        /// <summary>
        /// Applies a screen-space drag from pt0 to pt1 to one vertex. With four or more vertices,
        /// ScreenToWorld converts pt1 and reports through f. When f stays false, the dimension is
        /// shifted instead by the OCS offset of the dragged vertex's old position: all four
        /// ocsPoints move, and so does every vertex except the dragged one. When f is set, the
        /// dragged vertex takes the converted point. Either way RegenAll rebuilds. With fewer
        /// vertices, the vertex simply moves by the difference between the two mapped points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {            
            // The old position is read before anything moves, because both GetOcsOffset and the
            // short-list branch need the pre-drag point.
            var oldPoint = VertexList[vertexNum];
            bool f = false;
            var left1 = document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
            var right1 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
            
            var moveVector = right1 - left1;
            if (VertexList.Count >= 4)
            {
                var newPoint = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref f);
                if (!f)
                {
                    var offsetP = GetOcsOffset(oldPoint);
                    for (var i = 0; i < 4; i++)
                    {
                        ocsPoints[i].X += offsetP.X;
                        ocsPoints[i].Y += offsetP.Y;
                        ocsPoints[i].Z += offsetP.Z;
                    }
                    for (var i = 0; i < VertexList.Count; i++)
                    {
                        if (i != vertexNum)
                        {
                            VertexList[i] += offsetP;
                        }
                    }
                }
                else
                {
                    VertexList[vertexNum] = newPoint;
                }
                RegenAll();
            }
            else
            {
                VertexList[vertexNum] = oldPoint + moveVector;
            }
        }
        /// <summary>
        /// Sets one vertex from a single screen point using the same rules as MoveVertexWindow.
        /// With fewer than four vertices, the mapped point goes through SetWorldVertex, whose
        /// RegenAll call returns early below four vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt1)
        {
            bool f = false;
            var right1 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
            if (VertexList.Count >= 4)
            {
                var newPoint = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref f);
                if (!f)
                {
                    var offsetP = GetOcsOffset(VertexList[vertexNum]);
                    for (var i = 0; i < 4; i++)
                    {
                        ocsPoints[i].X += offsetP.X;
                        ocsPoints[i].Y += offsetP.Y;
                        ocsPoints[i].Z += offsetP.Z;
                    }
                    for (var i = 0; i < VertexList.Count; i++)
                    {
                        if (i != vertexNum)
                        {
                            VertexList[i] += offsetP;
                        }
                    }
                }
                else
                {
                    VertexList[vertexNum] = newPoint;
                }
                RegenAll();
            }
            else
            {
                SetWorldVertex(vertexNum, right1);
            }
        }

        /// <summary>
        /// The base transforms the vertices, and the cached arcs and arcPoints are transformed too;
        /// RegenAll then rebuilds dimArc1 and dimArc2 from the transformed vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            base.ApplyMatrix(mat);
            mat.TransFormPts(arcPoints, arcSegmentCount);
            mat.TransFormPts(dimArc1, dimArc1.Count);
            mat.TransFormPts(dimArc2, dimArc2.Count);
            RegenAll();
        }

        /// <summary>
        /// Moves one vertex by vec with no regeneration, and both branches do the same thing;
        /// SetWorldVertex calls RegenAll afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            if (VertexList.Count >= 4)
            {
                VertexList[vertexNum] = VertexList[vertexNum] + vec;
            }
            else
            {
                VertexList[vertexNum] = VertexList[vertexNum] + vec;
            }
        }

        /// <summary>
        /// Moves one vertex to a world point. With four or more vertices, the point is first
        /// reduced by the vector PlaneScaledNormal returns for the plane through vertices 0, 3 and
        /// 2; when that vector's x is NaN, the raw point is used. The move becomes an offset from
        /// the old position, which OffsetVertex applies before RegenAll. For example, old (1, 1, 0)
        /// and target (3, 1, 0) give the offset (2, 0, 0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            var oldPoint = VertexList[vertexNum];
            var newPoint = new Point3D(point);
            if (VertexList.Count >= 4)
            {
                var M4 = VertexList[0];
                var M2 = VertexList[2];
                var M3 = VertexList[3];
                var middle = sdMath.PlaneScaledNormal(new[]
                                                   {
                                                       new Point3D(M4), new Point3D(M3),
                                                       new Point3D(M2)
                                                   }, point);
                if (double.IsNaN(middle.x))
                {
                    newPoint.X = point.x;
                    newPoint.Y = point.Y;
                    newPoint.Z = point.z;
                }
                else
                {
                    newPoint.X = point.X - middle.X;
                    newPoint.Y = point.Y - middle.Y;
                    newPoint.Z = point.Z - middle.Z;
                }
            }
            var offset = new Point3D();
            offset.X = newPoint.X - oldPoint.X;
            offset.Y = newPoint.Y - oldPoint.Y;
            offset.Z = newPoint.Z - oldPoint.Z;
            OffsetVertex(vertexNum, offset);
            RegenAll();
        }
        #endregion

        #region Virtual overridings
        /// <summary>
        /// CloneInto fills the new object, and angularType is copied separately after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            var dimAngular = new sdDimAngular(document);
            CloneInto(dimAngular);
            dimAngular.angularType = angularType;
            return dimAngular;
        }

        /// <summary>
        /// The base updates the axis, and the raw vertex array is transformed by the same matrix
        /// before RegenAll rebuilds everything from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetOCSAxis(sdMatrix mat)
        {
            base.SetOCSAxis(mat);
            sdMatrix.TransFormPts(VertexList._array, mat.mat);
            RegenAll();
        }

        /// <summary>
        /// Rotation is left to the base, after which RegenAll rebuilds the derived geometry from
        /// the new vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(Point3D p1, Point3D p2, double angle)
        {
            base.Rotate(p1, p2, angle);
            RegenAll();
        }

        /// <summary>
        /// Translation shifts the cached extension lines and arcs in place and lets the base move
        /// the rest. No RegenAll runs here, so a pure move keeps the current arcs rather than
        /// recomputing them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            for (var i = 0; i < extLine1Points.Length; i++)
            {
                extLine1Points[i] += t;
            }
            for (var i = 0; i < extLine2Points.Length; i++)
            {
                extLine2Points[i] += t;
            }
            for (var i = 0; i < dimArc1.Count; i++)
            {
                dimArc1[i] += t;
            }
            for (var i = 0; i < dimArc2.Count; i++)
            {
                dimArc2[i] += t;
            }
            base.Move(t);
        }

        /// <summary>
        /// Same pattern as Rotate: the base transform first, then RegenAll.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Scaling(double sx, double sy, double sz, Point3D center)
        {
            base.Scaling(sx, sy, sz, center);
            RegenAll();
        }


        /// <summary>
        /// Writes a string-table tag, version 2, the base data, the text object, the style name and
        /// both arrow block names, in the order ReadVersion2 reads them back. Deserialize begins
        /// with ReadInt32, so the reader must already be past the leading tag when Deserialize is
        /// called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Resources.StringTable.GetString2(20194));
            var version = 2;
            writer.Write(version);
            base.Serialize(writer);
            textObject.Serialize(writer);
            writer.Write(dimStyleData.Name);
            writer.Write(arrowBlocks[0].BlockName);
            writer.Write(arrowBlocks[1].BlockName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Versions 1 and 2 share the base layout. Any other number throws with a string-table
            // message, after the version integer has already been read.
            var version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadVersion1(reader);
                    break;
                case 2:
                    base.Deserialize(reader);
                    ReadVersion2(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
        {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }

        #endregion

        #region Helper

        /// <summary>
        /// Version 1 data: one string is skipped and a fresh text object is read. The style and
        /// arrow names keep their current values, and RegenAll rebuilds the geometry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion1(BinaryReader reader)
        {
            reader.ReadString();
            textObject = new sdMText(document);
            textObject.document = document;
            textObject.document = document;
            textObject.Deserialize(reader);
            RegenAll();
        }

        /// <summary>
        /// Version 2 adds the style name and both arrow block names after the text object, read in
        /// the order Serialize writes them, and then RegenAll rebuilds the geometry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadVersion2(BinaryReader reader)
        {
            reader.ReadString();
            textObject = new sdMText(document);
            textObject.document = document;
            textObject.Deserialize(reader);
            DimStyle = reader.ReadString();
            arrowBlocks[0].BlockName = reader.ReadString();
            arrowBlocks[1].BlockName = reader.ReadString();
            RegenAll();
        }
        #endregion


        #region Extent

        /// <summary>
        /// Grows the caller's max/min box in window coordinates, so the caller must seed both
        /// corners. The arrows and the base contribute first; then each arc point and the four text
        /// corners are projected with GetWindowPointEx and folded in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
        {
            arrowBlocks[0].UpdateBounds(ref max, ref min, render);
            arrowBlocks[1].UpdateBounds(ref max, ref min, render);
            base.ExpandBounds(ref max, ref min, render);
            var index = 0;
            var points = new Point3D[dimArc1.Count + dimArc2.Count + 4];
            for (var i = 0; i < dimArc1.Count; i++)
            {
                points[index++] = dimArc1[i];
            }
            for (var i = 0; i < dimArc2.Count; i++)
            {
                points[index++] = dimArc2[i];
            }
            points[index++] = Text.BoundingCorners[0];
            points[index++] = Text.BoundingCorners[1];
            points[index++] = Text.BoundingCorners[2];
            points[index++] = Text.BoundingCorners[3];
            for (var i = 0; i < points.Length; i++)
            {
                var point = render.GetWindowPointEx(points[i]);
                if (max.x < point.x)
                {
                    max.x = point.x;
                }
                else if (min.x > point.x)
                {
                    min.x = point.x;
                }
                if (max.y < point.y)
                {
                    max.y = point.y;
                }
                else if (min.y > point.y)
                {
                    min.y = point.y;
                }
                if (max.z < point.z)
                {
                    max.z = point.z;
                }
                else if (min.z > point.z)
                {
                    min.z = point.z;
                }
            }
        }

        /// <summary>
        /// Updates four probes with the extreme points of both arcs and the text corners, after the
        /// base has offered its own points. Each probe keeps the point with the smallest or largest
        /// zoom value seen so far, compared against its current Distance, so the caller must seed
        /// those distances. A single point may win several probes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(OffsetTools.BoundsProbe mostLeft,
                                           OffsetTools.BoundsProbe mostRight,
                                           OffsetTools.BoundsProbe mostTop,
                                           OffsetTools.BoundsProbe mostBottom,
                                           sdFrustum frus)
        {
            base.FindExtremeVertices(mostLeft, mostRight, mostTop, mostBottom, frus);
            var index = 0;
            var points = new Point3D[dimArc1.Count + dimArc2.Count + 4];
            int i;
            for (i = 0; i < dimArc1.Count; i++)
            {
                points[index++] = dimArc1[i];
            }

            for (i = 0; i < dimArc2.Count; i++)
            {
                points[index++] = dimArc2[i];
            }
            points[index++] = Text.BoundingCorners[0];
            points[index++] = Text.BoundingCorners[1];
            points[index++] = Text.BoundingCorners[2];
            points[index++] = Text.BoundingCorners[3];
            double zoomX = 0;
            double zoomY = 0;
            for (i = 0; i < points.Length; i++)
            {
                var point3d = points[i];
                frus.GetFrustumZoomValue(ref point3d, ref zoomX, ref zoomY);
                if (zoomX < mostLeft.Distance)
                {
                    mostLeft.Position = point3d;
                    mostLeft.Distance = zoomX;
                }
                if (zoomX > mostRight.Distance)
                {
                    mostRight.Position = point3d;
                    mostRight.Distance = zoomX;
                }
                if (zoomY < mostTop.Distance)
                {
                    mostTop.Position = point3d;
                    mostTop.Distance = zoomY;
                }
                if (zoomY > mostBottom.Distance)
                {
                    mostBottom.Position = point3d;
                    mostBottom.Distance = zoomY;
                }
            }
        }
        #endregion

        #region Extension
        /// <summary>
        /// Replaces Allpts with a new array ordered as dimArc1, dimArc2, the four text corners,
        /// then all vertices; its length is the sum of those counts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            var index = 0;
            var resultPoints = new Point3D[dimArc1.Count + dimArc2.Count + 4 + VertexList.Count];
            for (var i = 0; i < dimArc1.Count; i++)
            {
                resultPoints[index++] = dimArc1[i];
            }
            for (var i = 0; i < dimArc2.Count; i++)
            {
                resultPoints[index++] = dimArc2[i];
            }

            resultPoints[index++] = Text.BoundingCorners[0];
            resultPoints[index++] = Text.BoundingCorners[1];
            resultPoints[index++] = Text.BoundingCorners[2];
            resultPoints[index++] = Text.BoundingCorners[3];
            for (var i = 0; i < VertexList.Count; i++)
            {
                resultPoints[index++] = VertexList[i];
            }
            Allpts = resultPoints;
        }

        /// <summary>
        /// Exports the dimension as separate entities: lines for the extension lines, lightweight
        /// polylines for the arcs, plus the arrows and the text, all flattened into the dimension
        /// plane. The active layer is switched to this entity's layer while they are created and
        /// restored at the end. Each written entity takes the next EntityIdCounter value. When
        /// ownsBlock is set, RegenAll runs first so the arcs exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportDxf(StreamWriter sw, Export.DxfWriter dw)
        {
            var layerName = document.ActiveLayerStr;
            document.ActiveLayerStr = LayerName;
            sdLine line = null;
            sdLwPolyline polyline = null;
            if (ownsBlock)
            {
                RegenAll();
            }

            // The plane matrix comes from the direction between ocsPoints[2] and ocsPoints[3]; its
            // inverse maps world points into that plane, where Z is zeroed before writing.
            var normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();
            var dxfMatrix = new sdMatrix();
            sdMath.GetMatrixDxf(normal, dxfMatrix);
            var inverse = dxfMatrix.Inverse();

            var array = new Point3D[2];
            if (dimStyleData.ExtLine1)
            {
                array[0] = extLine1Points[0];
                array[1] = extLine1Points[1];
                inverse.TransFormPts(array);
                array[0].z = 0;
                array[1].z = 0;
                line = document.CreateLine(array[0], array[1]);
                line.LineColor.RGBColor = dimStyleData.ExtLineColor.RGBColor;
                line.LineColor.ByColor = dimStyleData.ExtLineColor.ByColor;
                line.EntityId = dw.EntityIdCounter;
                dw.EntityIdCounter++;
                line.WriteDxfBody(sw, dw);
                line.Dispose();
            }
            if (dimStyleData.ExtLine2)
            {
                array[0] = extLine2Points[0];
                array[1] = extLine2Points[1];
                inverse.TransFormPts(array);
                array[0].z = 0;
                array[1].z = 0;
                line = document.CreateLine(array[0], array[1]);
                line.LineColor.RGBColor = dimStyleData.ExtLineColor.RGBColor;
                line.LineColor.ByColor = dimStyleData.ExtLineColor.ByColor;
                line.EntityId = dw.EntityIdCounter;
                dw.EntityIdCounter++;
                line.WriteDxfBody(sw, dw);
                line.Dispose();
            }
            // Here DimLine1 is exported with arrowBlocks[0] and DimLine2 with arrowBlocks[1], the
            // reverse of the pairing the draw methods use. Each arrow is mapped into the plane for
            // export and mapped back with dxfMatrix afterwards.
            if (dimStyleData.DimLine1)
            {
                polyline = document.CreateLwPolyline();
                var points = new Point3DList(dimArc1);
                inverse.TransFormPts(points._array);
                for (var i = 0; i < dimArc1.Count; i++)
                {
                    polyline.AddVertex(points[i]);
                }
                polyline.LineColor.RGBColor = dimStyleData.DimLineColor.RGBColor;
                polyline.LineColor.ByColor = dimStyleData.DimLineColor.ByColor;
                polyline.EntityId = dw.EntityIdCounter;
                dw.EntityIdCounter++;
                polyline.WriteDxfBody(sw, dw);
                polyline.Dispose();
                arrowBlocks[0].ApplyTransform(inverse);
                arrowBlocks[0].ExportToStream(sw, dw);
                arrowBlocks[0].ApplyTransform(dxfMatrix);
            }
            if (dimStyleData.DimLine2)
            {
                polyline = document.CreateLwPolyline();
                var points = new Point3DList(dimArc2);
                inverse.TransFormPts(points._array);
                for (var i = 0; i < dimArc2.Count; i++)
                {
                    polyline.AddVertex(points[i]);
                }
                polyline.LineColor.RGBColor = dimStyleData.DimLineColor.RGBColor;
                polyline.LineColor.ByColor = dimStyleData.DimLineColor.ByColor;
                polyline.EntityId = dw.EntityIdCounter;
                dw.EntityIdCounter++;
                polyline.WriteDxfBody(sw, dw);
                polyline.Dispose();
                arrowBlocks[1].ApplyTransform(inverse);
                arrowBlocks[1].ExportToStream(sw, dw);
                arrowBlocks[1].ApplyTransform(dxfMatrix);
            }
            // The text's layer, id and position are saved and then changed for export; after
            // writing, they are restored and dxfMatrix is applied to undo the flattening.
            var textLayerName = Text.LayerName;
            var textEntityId = Text.EntityId;
            var textPosition = Text.VertexList[0];
            Text.ApplyMatrix(inverse);
            Text.VertexList._array[0].z = 0;
            Text.LayerName = LayerName;
            Text.EntityId = dw.EntityIdCounter;
            dw.EntityIdCounter++;
            Text.WriteDxfBody(sw, dw);
            Text.EntityId = textEntityId;
            Text.LayerName = textLayerName;
            Text.ApplyMatrix(dxfMatrix);
            Text.VertexList[0] = textPosition;
            document.ActiveLayerStr = layerName;
        }

        /// <summary>
        /// Writes the dimension as one DXF record of group codes, with the style overrides attached
        /// as extended data. Vertices are rearranged into array by type: for three-point the order
        /// is vertices 0, 2, 3, 3, 1; otherwise it is 1, 2, 3, 1, 0. Codes 10/20/30 take array[3],
        /// 11/21/31 and 16/26/36 take array[2], 13/23/33 take array[0], 14/24/34 take array[1], and
        /// 15/25/35 take array[4].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, Export.DxfWriter dw)
        {
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12602));
            dw.WriteHandle(EntityId);
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            }
            dw.WriteStringValue(8, LayerName);
            dw.WriteIntValue(62, DxfImport.DxfEntityReader.GetColorIndex(LineColor.RGBColor, Document));
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(19422));
            }
            if (blockName != "")
            {
                dw.WriteStringValue(2, blockName);
            }
            var normal = ocsPoints[2] - ocsPoints[3];
            normal.Normalize();
            var array = new Point3D[5];
            if (DimAngType == DimAngularType.ThreePoint)
            {
                array[0] = VertexList[0];
                array[1] = VertexList[2];
                array[2] = VertexList[3];
                array[3] = VertexList[3];
                array[4] = VertexList[1];
            }
            else
            {
                array[0] = VertexList[1];
                array[1] = VertexList[2];
                array[2] = VertexList[3];
                array[3] = VertexList[1];
                array[4] = VertexList[0];
            }
            var dxfMatrix = new sdMatrix();
            sdMath.GetMatrixDxf(normal, dxfMatrix);
            var inverse = dxfMatrix.Inverse();
            dw.WriteDoubleValue(10, array[3].X);
            dw.WriteDoubleValue(20, array[3].Y);
            dw.WriteDoubleValue(30, array[3].Z);
            // array[2] is transformed by reference, so both the 11 and the 16 groups are written
            // from the plane-mapped point, while the other points stay in world coordinates.
            inverse.TransFormPts(ref array[2]);
            dw.WriteDoubleValue(11, array[2].X);
            dw.WriteDoubleValue(21, array[2].Y);
            dw.WriteDoubleValue(31, array[2].Z);
            // The flag gains 32 when a block name exists, but that value is written only for the
            // Rotated kind. For other kinds it is replaced by 5 for three-point or 2 for the
            // normal type.
            var dimFlags = 0;
            if (blockName != "")
            {
                dimFlags += 32;
            }
            if (dimKind == DimType.Rotated)
            {
                dw.WriteIntValue(70, dimFlags);
            }
            else
            {
                if (DimAngType == DimAngularType.ThreePoint)
                {
                    dimFlags = 5;
                }
                else
                {
                    dimFlags = 2;
                }
                dw.WriteIntValue(70, dimFlags);
            }
            if (TextOverride != "")
            {
                dw.WriteStringValue(1, TextOverride);
            }
            // The plane normal is written only when it differs from +Z, which DXF assumes when no
            // normal is given.
            if (!normal.Equal(new Point3D(0, 0, 1)))
            {
                dw.WriteDoubleValue(210, normal.x);
                dw.WriteDoubleValue(220, normal.y);
                dw.WriteDoubleValue(230, normal.z);
            }
            dw.WriteStringValue(3, dimStyleData.Name);
            if (DimAngType == DimAngularType.ThreePoint)
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(20218));
            }
            else
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(20274));
            }
            dw.WriteDoubleValue(13, array[0].X);
            dw.WriteDoubleValue(23, array[0].Y);
            dw.WriteDoubleValue(33, array[0].Z);
            dw.WriteDoubleValue(14, array[1].X);
            dw.WriteDoubleValue(24, array[1].Y);
            dw.WriteDoubleValue(34, array[1].Z);
            dw.WriteDoubleValue(15, array[4].X);
            dw.WriteDoubleValue(25, array[4].Y);
            dw.WriteDoubleValue(35, array[4].Z);
            dw.WriteDoubleValue(16, array[2].X);
            dw.WriteDoubleValue(26, array[2].Y);
            dw.WriteDoubleValue(36, array[2].Z);
            // The text rotation is the in-plane angle of the direction between ocsPoints[0] and
            // ocsPoints[3]. It is written as a raw code/value line pair only when non-zero,
            // formatted with the invariant culture so the decimal separator does not depend on the
            // machine's locale.
            var textEdge = new Point3D[2];
            textEdge[0] = ocsPoints[0];
            textEdge[1] = ocsPoints[3];
            inverse.TransFormPts(textEdge);
            var textDirection = textEdge[0] - textEdge[1];
            var textRotation = sdMath.FindAngle(textDirection);
            if (textRotation != 0)
            {
                sw.WriteLine(Resources.StringTable.GetString2(11276));
                sw.WriteLine(textRotation.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if ((dimKind == DimType.Rotated) && dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(20328));
            }
            // The extended data stores style overrides as pairs: a 1070 entry naming the setting,
            // then its value. Visibility flags are written inverted, so a shown extension or
            // dimension line writes 0 and a hidden one writes 1. The alignment entry writes 0 for
            // Align, and the vertical entry writes 1 for Above.
            dw.WriteStringValue(1001, Resources.StringTable.GetString2(14768));
            dw.WriteStringValue(1000, Resources.StringTable.GetString2(12758));
            dw.WriteStringValue(1002, Resources.StringTable.GetString2(11066));
            dw.WriteIntValue(1070, 75);
            if (dimStyleData.ExtLine1)
            {
                dw.WriteIntValue(1070, 0);
            }
            else
            {
                dw.WriteIntValue(1070, 1);
            }
            dw.WriteIntValue(1070, 76);
            if (dimStyleData.ExtLine2)
            {
                dw.WriteIntValue(1070, 0);
            }
            else
            {
                dw.WriteIntValue(1070, 1);
            }
            dw.WriteIntValue(1070, 40);
            dw.WriteDoubleValue(1040, dimStyleData.OverallScaleValue);
            dw.WriteIntValue(1070, 281);
            if (dimStyleData.DimLine1)
            {
                dw.WriteIntValue(1070, 0);
            }
            else
            {
                dw.WriteIntValue(1070, 1);
            }
            dw.WriteIntValue(1070, 282);
            if (dimStyleData.DimLine2)
            {
                dw.WriteIntValue(1070, 0);
            }
            else
            {
                dw.WriteIntValue(1070, 1);
            }
            dw.WriteIntValue(1070, 73);
            if (dimStyleData.TextHorJust == DimTextHorJust.Align)
            {
                dw.WriteIntValue(1070, 0);
            }
            else
            {
                dw.WriteIntValue(1070, 1);
            }
            dw.WriteIntValue(1070, 77);
            if (dimStyleData.TextVerJust == DimTextVerJust.Above)
            {
                dw.WriteIntValue(1070, 1);
            }
            else
            {
                dw.WriteIntValue(1070, 0);
            }
            dw.WriteIntValue(1070, 140);
            dw.WriteDoubleValue(1040, TextHeight);
            dw.WriteIntValue(1070, 144);
            dw.WriteDoubleValue(1040, LinearScale);
            dw.WriteIntValue(1070, 147);
            dw.WriteDoubleValue(1040, DimGap);
            dw.WriteIntValue(1070, 172);
            if (DimLineForce)
            {
                dw.WriteDoubleValue(1070, 1.0);
            }
            else
            {
                dw.WriteDoubleValue(1070, 0.0);
            }
            dw.WriteIntValue(1070, 173);
            dw.WriteDoubleValue(1070, 1.0);
            dw.WriteIntValue(1070, 174);
            if (TextInside)
            {
                dw.WriteDoubleValue(1070, 1.0);
            }
            else
            {
                dw.WriteDoubleValue(1070, 0.0);
            }
            dw.WriteIntValue(1070, 175);
            if (DimLineInside)
            {
                dw.WriteDoubleValue(1070, 1.0);
            }
            else
            {
                dw.WriteDoubleValue(1070, 0.0);
            }
            dw.WriteIntValue(1070, 176);
            // The dimension, extension and text colors go through ResolveColorIndex, so they are
            // written as color indices resolved against the document.
            dw.WriteIntValue(1070, dw.ResolveColorIndex(DimLineColor, Document));
            dw.WriteIntValue(1070, 177);
            dw.WriteIntValue(1070, dw.ResolveColorIndex(ExtLineColor, Document));
            dw.WriteIntValue(1070, 178);
            dw.WriteIntValue(1070, dw.ResolveColorIndex(TextColor, Document));
            // A custom arrow is written only when it differs from the default and has a block
            // reference, and it refers to its block by owner handle.
            if (arrowBlocks[0].BlockName != sdDrawArea.ConstantDefaultDimArrow && arrowBlocks[0].Insert != null)
            {
                dw.WriteIntValue(1070, 343);
                dw.WriteStringValue(1005, arrowBlocks[0].Insert.Block.OwnerHandle);
            }
            if (arrowBlocks[1].BlockName != sdDrawArea.ConstantDefaultDimArrow && arrowBlocks[1].Insert != null)
            {
                dw.WriteIntValue(1070, 344);
                dw.WriteStringValue(1005, arrowBlocks[1].Insert.Block.OwnerHandle);
            }
            // DimFit maps TextAndArrows to 0, Arrows to 1, Text to 2 and every other value to 3.
            dw.WriteIntValue(1070, 287);
            if (DimFit == DimFitEnum.TextAndArrows)
            {
                dw.WriteDoubleValue(1070, 0.0);
            }
            else if (DimFit == DimFitEnum.Arrows)
            {
                dw.WriteDoubleValue(1070, 1.0);
            }
            else if (DimFit == DimFitEnum.Text)
            {
                dw.WriteDoubleValue(1070, 2.0);
            }
            else
            {
                dw.WriteDoubleValue(1070, 3.0);
            }
            dw.WriteIntValue(1070, 279);
            dw.WriteIntValue(1070, (int)dimStyleData.TextMovementValue);
            dw.WriteStringValue(1002, Resources.StringTable.GetString2(10852));
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// After the base has disposed, releases the style references, disposes the text object,
        /// then clears and drops the arc lists. Afterwards arrowBlocks, dimArc1, dimArc2 and
        /// dimStyleData are null, so any later regeneration or drawing would throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            arcPoints = null;
            arrowBlocks = null;
            if (dimStyleData != null)
            {
                dimStyleData.ReleaseReferences();
            }
            dimStyleData = null;
            if (textObject != null)
            {
                textObject.Dispose(true);
            }
            textObject = null;
            arcPoints = null;
            precisionFormat = null;
            if (dimArc1 != null)
            {
                dimArc1.Clear();
            }
            dimArc1 = null;
            if (dimArc2 != null)
            {
                dimArc2.Clear();
            }
            dimArc2 = null;
            arrowBlocks = null;
        }
        #endregion

        #region Variable Area
        /// <summary>
        /// Backing field for DimAngType; it selects the normal or three-point branch in RegenAll
        /// and the flag and marker written to DXF.
        /// </summary>
        private DimAngularType angularType;
        /// <summary>
        /// Set to 33 by the constructor; TryBuildArc and ApplyMatrix use it as the point count for
        /// arcPoints.
        /// </summary>
        private int arcSegmentCount;
        private Point3D[] extLine1Points;
        private Point3D[] extLine2Points;
        /// <summary>
        /// World-space points of the two arc pieces on either side of the text gap. RegenAll
        /// replaces them with new lists from BuildArcPoints, and Move shifts them in place.
        /// </summary>
        private Point3DList dimArc1;
        private Point3DList dimArc2;
        /// <summary>
        /// Written by a successful TryBuildArc in world space around vertex 1, and transformed by
        /// ApplyMatrix.
        /// </summary>
        private Point3D[] arcPoints;
        /// <summary>
        /// Degrees; set by RegenAll's sweep test or by a successful TryBuildArc, and reported
        /// through Measurement.
        /// </summary>
        private double measuredAngle;
        /// <summary>
        /// World-space ends of the text gap after RegenAll; the two are equal when the text sits
        /// above the line.
        /// </summary>
        private Point3D textGapStart;
        private Point3D textGapEnd;
        #endregion

        #region 속성 영역(Property Area)

        #region Invisible
        /// <summary>
        /// Hidden from property grids; a change takes effect at the next RegenAll.
        /// </summary>
        [Browsable(false)]
        public DimAngularType DimAngType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return angularType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                angularType = value;
            }
        }
        #endregion
        #region Text

        /// <summary>
        /// Reports the angle in degrees as last computed, without LinearScale; UpdateText applies
        /// LinearScale itself when it uses this value.
        /// </summary>
        [Category("\t\t\t\t\tText")]
        public override double Measurement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return measuredAngle;
            }
        }

        /// <summary>
        /// Exposes dimStyleData's own color object, so changing its members changes the style data.
        /// </summary>
        [Category("\t\t\t\t\t\tLine and Arrows")]
        public sdColor ExtLineColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleData.ExtLineColor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }
        #endregion
        /// <summary>
        /// Reads and writes the style flag directly without marking the entity for regeneration.
        /// The draw and export methods read the flag each time, so a change shows on the next draw.
        /// </summary>
        [Category("\t\t\t\t\t\tLine and Arrows")]
        public bool ExtLine1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleData.ExtLine1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dimStyleData.ExtLine1 = value;
            }
        }

        [Category("\t\t\t\t\t\tLine and Arrows")]
        public bool ExtLine2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleData.ExtLine2;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dimStyleData.ExtLine2 = value;
            }
        }

        /// <summary>
        /// Sets needsRegen because the extension line ends are cached by ComputeExtLine and
        /// recomputed only on regeneration.
        /// </summary>
        [Category("\t\t\t\t\t\tLine and Arrows")]
        public double ExtLineExt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleData.ExtLineExt;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                dimStyleData.ExtLineExt = value;
                needsRegen = true;
            }
        }

        #endregion
    }
}
