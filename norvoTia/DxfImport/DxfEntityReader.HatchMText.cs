/*
 * Reads hatch and multiline-text entities from a stream of tag lines, each followed by its value
 * line, and turns them into drawing objects. ReadPolyhatch and ReadMText each loop the same way:
 * read a tag, compare it with strings from StringTable.GetString2, and consume its value, until
 * the tag equals GetString2(3172). ReadPolyhatch hands pattern-line definitions to ReadPatternLine
 * and boundary edges to ReadPointList, ReadHatchArc, ReadHatchEllipse, ReadVertexList and
 * ReadBulgePolyline. Both entity readers work on the shared drawArea, pass tags they do not match
 * to ReadIntVariable with a per-entity ColorApplier, and return null for entities flagged hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using norvoTia.Hatch;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.sdGeometry;
using DxfEntityStore;
using Hatching2;
using Resources;

namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Builds one sdPatternLine from the stream. The first line read is taken as the angle.
        /// Tags are then read one at a time, and ReadIntVariable is offered each one first; the
        /// base and offset tags each consume one value line. The GetString2(11448) tag ends this
        /// header, and the line after it is the dash count. Dash values are then taken only from
        /// lines tagged GetString2(11352). Example: count 2 followed by tag, 0.5, tag, -0.25 gives
        /// Dashs [0.5, -0.25].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPatternLine ReadPatternLine(StreamReader reader)
        {
            string text = null;
            sdPatternLine result = new sdPatternLine();
            text = ReadCleanLine(reader);
            result.Angle = ParseDouble(text);
            ColorApplier colorApplier = new ColorApplier();
            while (true)
            {
                text = ReadCleanLine(reader);
                // A return of 1 means ReadIntVariable handled the tag, so it is not compared with
                // the base and offset markers; the reader is passed in so it can consume the value
                // itself.
                if (ReadIntVariable(text, reader, colorApplier) == 1)
                {
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11400))
                {
                    text = ReadCleanLine(reader);
                    result.BaseX = ParseDouble(text);
                    continue;
                }
                if (text == StringTable.GetString2(11384))
                {
                    text = ReadCleanLine(reader);
                    result.BaseY = ParseDouble(text);
                    continue;
                }
                if (text == StringTable.GetString2(11392))
                {
                    text = ReadCleanLine(reader);
                    result.OffsetX = ParseDouble(text);
                    continue;
                }
                if (text == StringTable.GetString2(11376))
                {
                    text = ReadCleanLine(reader);
                    result.OffsetY = ParseDouble(text);
                    continue;
                }
                // Nothing is read in this branch, so the line read right after the loop is this
                // tag's value, which is the dash count.
                if (text == StringTable.GetString2(11448))
                {
                    break;
                }
            }
            text = ReadCleanLine(reader);
            // A count of zero or less skips the loop below, leaving Dashs empty.
            int dashCount = ParseInt(text);
            int i = 0;
            while (i < dashCount)
            {
                text = ReadCleanLine(reader);
                // Only lines equal to the dash tag advance i, so the count is of dash values, not
                // of lines; any other line is read and dropped.
                if (text == StringTable.GetString2(11352))
                {
                    text = ReadCleanLine(reader);
                    result.Dashs.Add(ParseDouble(text));
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one hatch entity up to the GetString2(3172) tag, gathering layer, hidden flag,
        /// layout, label, pattern name, solid flag, boundaries, pattern lines, placement, normal
        /// and colour into locals; many tags are matched only to skip their value. For a visible
        /// entity it then registers the pattern on drawArea, wraps it in an sdPolyhatch, adds the
        /// boundary paths in stream order, applies colour and the OCS matrix, and returns the
        /// hatch. It returns null for a hidden entity or when any step of that build throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyhatch ReadPolyhatch(StreamReader reader)
        {
            string text = "";
            string layerName = "";
            // The normal defaults to +Z (0, 0, 1), and GetOcsMatrix receives this value when no
            // normal tags appear.
            Point3D normal = new Point3D(0.0, 0.0, 1.0);
            Point3DList placementPoints = new Point3DList();
            Point3D placement = new Point3D(0.0, 0.0, 0.0);
            int solidFlag = 0;
            // Passed unchanged to SetEntityColor when no colour tag is read.
            int colorIndex = 256;
            int penWidth = 1;
            string patternName = "";
            double patternAngle = 0.0;
            double initScale = 1.0;
            // Replaced by the value after each GetString2(12834) tag, before the edges of that
            // boundary are read.
            int edgeCount = 1;
            // These flags let only the first X, Y and Z placement values count; later values with
            // the same tags are read and dropped.
            bool hasX = false;
            bool hasY = false;
            bool hasZ = false;
            int pendingIndex = 0;
            Point3DList unusedPoints = new Point3DList();
            List<BoundaryPath> usefulBoundaries = new List<BoundaryPath>();
            sdHatchPattern hatchPattern = new sdHatchPattern();
            ColorApplier colorApplier = new ColorApplier();
            int layoutNumber = 0;
            bool visible = true;
            string label = "";
            do
            {
                text = ReadCleanLine(reader);
                if (text == StringTable.GetString2(11014))
                {
                    // Layer name, hidden flag and layout number are taken through ReadRawLine,
                    // while most other values go through ReadCleanLine.
                    text = ReadRawLine(reader);
                    layerName = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12174))
                {
                    text = ReadRawLine(reader);
                    int hiddenFlag = ParseInt(text);
                    // Only exactly 1 hides the entity. A hidden entity is still read through to
                    // its end tag so the stream stays on a tag boundary, and null is returned only
                    // after the loop.
                    if (hiddenFlag == 1)
                    {
                        visible = false;
                    }
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11026))
                {
                    text = ReadRawLine(reader);
                    layoutNumber = ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11250))
                {
                    text = ReadRawLine(reader);
                    ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(10996))
                {
                    label = ReadCleanLine(reader);
                    continue;
                }
                if (text == StringTable.GetString2(10978))
                {
                    patternName = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(10414))
                {
                    text = ReadCleanLine(reader);
                    solidFlag = ParseInt(text);
                    text = "";
                    continue;
                }
                // Branches like this read the value line only to discard it; each matched tag has
                // to consume its value so that the value is not read as the next tag.
                if (text == StringTable.GetString2(11284))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12818))
                {
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12826))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                // The value after this tag sets how many edges the next boundary holds. Edges then
                // go into one HatchBoundaryPath until that many have been counted, and lines other
                // than the edge-type tag are read and skipped. The edge-type value selects the
                // reader: 1 ReadPointList, 2 ReadHatchArc, 3 ReadHatchEllipse, 4 ReadVertexList.
                // Other types add nothing and are not counted. Example: edgeCount 3 with types 1,
                // 2, 1 gives two HatchLines and one arc.
                if (text == StringTable.GetString2(12834))
                {
                    text = ReadCleanLine(reader);
                    edgeCount = ParseInt(text);
                    text = "";
                    int edgesRead = 0;
                    HatchBoundaryPath boundaryPath = new HatchBoundaryPath();
                    while (true)
                    {
                        text = ReadCleanLine(reader);
                        if (text == StringTable.GetString2(11336))
                        {
                            text = ReadCleanLine(reader);
                            int edgeType = ParseInt(text);
                            if (edgeType == 1)
                            {
                                // ReadPointList also receives edgeCount, and every point it
                                // returns goes into a single HatchLine.
                                Point3DList linePoints = ReadPointList(reader, edgeCount);
                                HatchLine hatchLine = new HatchLine();
                                for (int j = 0; j < linePoints.Count; j++)
                                {
                                    hatchLine.AddPoint(linePoints[j]);
                                }
                                boundaryPath.AddHatch(hatchLine);
                                edgesRead++;
                            }
                            else if (edgeType == 2)
                            {
                                boundaryPath.AddHatch(ReadHatchArc(reader));
                                edgesRead++;
                            }
                            else if (edgeType == 3)
                            {
                                boundaryPath.AddHatch(ReadHatchEllipse(reader));
                                edgesRead++;
                            }
                            else if (edgeType == 4)
                            {
                                Point3DList vertexPoints = ReadVertexList(reader);
                                HatchLine hatchLine2 = new HatchLine();
                                for (int k = 0; k < vertexPoints.Count; k++)
                                {
                                    hatchLine2.AddPoint(vertexPoints[k]);
                                }
                                boundaryPath.AddHatch(hatchLine2);
                                edgesRead++;
                            }
                        }
                        // The test runs after every line read, so an edgeCount of zero or less
                        // ends the loop after one line, with an empty path.
                        if (edgesRead >= edgeCount)
                        {
                            break;
                        }
                    }
                    // Paths are stored in the order read, and AddPolyPath later receives them in
                    // that order.
                    usefulBoundaries.Add(boundaryPath);
                    unusedPoints.Clear();
                    continue;
                }
                // At entity level this tag starts a polyline boundary. Five more lines are read:
                // the third is parsed as an int and dropped, and the fifth gives the vertex count
                // handed to ReadBulgePolyline, whose points become one BoundaryPathPoly.
                if (text == StringTable.GetString2(11336))
                {
                    text = ReadCleanLine(reader);
                    text = ReadCleanLine(reader);
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = ReadCleanLine(reader);
                    text = ReadCleanLine(reader);
                    int vertexCount = ParseInt(text);
                    Point3DList polylinePoints = ReadBulgePolyline(reader, vertexCount);
                    BoundaryPathPoly boundaryPathPoly = new BoundaryPathPoly();
                    for (int l = 0; l < polylinePoints.Count; l++)
                    {
                        boundaryPathPoly.AddPoint(polylinePoints[l]);
                    }
                    usefulBoundaries.Add(boundaryPathPoly);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11344))
                {
                    text = ReadCleanLine(reader);
                    // short.Parse throws FormatException or OverflowException for text that is not
                    // a 16-bit integer. This runs before the try block, so such an exception
                    // leaves ReadPolyhatch.
                    short.Parse(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11368))
                {
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11424))
                {
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12166))
                {
                    text = ReadCleanLine(reader);
                    patternAngle = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11268))
                {
                    text = ReadCleanLine(reader);
                    initScale = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11432))
                {
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11440))
                {
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                // ReadPatternLine consumes lines through the last of its dashes, so each pattern
                // line is complete before the loop reads the next tag; lines are kept in file
                // order.
                if (text == StringTable.GetString2(12750))
                {
                    sdPatternLine value = ReadPatternLine(reader);
                    hatchPattern.patternLines.Add(value);
                    continue;
                }
                if (text == StringTable.GetString2(12786))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12842))
                {
                    text = ReadCleanLine(reader);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11896))
                {
                    text = ReadCleanLine(reader);
                    if (!hasX)
                    {
                        placement.x = ParseDouble(text);
                        hasX = true;
                    }
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11904))
                {
                    text = ReadCleanLine(reader);
                    if (!hasY)
                    {
                        placement.y = ParseDouble(text);
                        hasY = true;
                    }
                    text = "";
                    continue;
                }
                // Only the first Z both completes the placement point and stores a copy of it. The
                // copy keeps later edits to placement from reaching the list.
                if (text == StringTable.GetString2(12252))
                {
                    text = ReadCleanLine(reader);
                    if (!hasZ)
                    {
                        placement.z = ParseDouble(text);
                        placementPoints.Add(new Point3D(placement));
                        hasZ = true;
                    }
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12182))
                {
                    text = ReadCleanLine(reader);
                    normal.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12192))
                {
                    text = ReadCleanLine(reader);
                    normal.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12202))
                {
                    text = ReadCleanLine(reader);
                    normal.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11242))
                {
                    text = ReadCleanLine(reader);
                    colorIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                // Inside ReadPatternLine these tags carry base, offset and dash data. Met here at
                // entity level, each one only has its value skipped.
                if (text == StringTable.GetString2(11448))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11400))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11384))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11392))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11376))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11352))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                // Copied to result.pendingIndex after the loop.
                if (text == StringTable.GetString2(12236))
                {
                    text = ReadCleanLine(reader);
                    pendingIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                // Tried last, so it only sees tags that no branch above matched. If it does not
                // return 1, the line is dropped and the next line is read as a tag.
                if (ReadIntVariable(text, reader, colorApplier) == 1)
                {
                    text = "";
                    continue;
                }
            }
            while (text != StringTable.GetString2(3172));
            if (!visible)
            {
                return null;
            }
            try
            {
                sdPolyhatch result = null;
                hatchPattern.patternName = patternName;
                // The pattern is added to drawArea.HatchPatterns before NormalizePatternLines
                // receives the angle and scale. The addition stays in place if a later step
                // throws.
                drawArea.HatchPatterns.Add(hatchPattern);
                hatchPattern.NormalizePatternLines(patternAngle, initScale);
                result = new sdPolyhatch(hatchPattern);
                result.pendingIndex = pendingIndex;
                // The layout number is 0 when no layout tag was read.
                result.viewport = FindLayoutByNumber(layoutNumber);
                result.Label = label;
                if (solidFlag == 1)
                {
                    result.SetSolidFlag(true);
                }
                else
                {
                    result.SetSolidFlag(false);
                }
                result.PenWidth = penWidth;
                // This changes shared drawArea state: the hatch's layer becomes the active layer
                // string for whatever reads it afterwards.
                drawArea.ActiveLayerStr = layerName;
                result.document = drawArea;
                result.LayerName = layerName;
                for (int m = 0; m < usefulBoundaries.Count; m++)
                {
                    result.AddPolyPath(usefulBoundaries[m]);
                }
                // The colour index is applied first, and the ColorApplier filled by
                // ReadIntVariable runs after it.
                SetEntityColor(result, colorIndex);
                colorApplier.ApplyLineColor(result);
                // The matrix is built from the normal, given a Z translation of placement.z, and
                // then applied to the whole hatch with its boundaries already added.
                sdMatrix ocsMatrix = new sdMatrix();
                sdMath.GetOcsMatrix(normal, ocsMatrix);
                ocsMatrix.Translate(0.0, 0.0, placement.z);
                result.ApplyMatrix(ocsMatrix);
                result.patternAngle = patternAngle;
                result.patternScale = initScale;
                // Called only after geometry, colour, angle and scale are all set on the hatch.
                result.MarkRegenPending();
                return result;
            }
            catch
            {
                // Any exception while building gives null. Changes already made to drawArea, such
                // as the added pattern and active layer, are not undone.
                return null;
            }
        }

        /// <summary>
        /// Splits on any character of GetString2(12850) and returns at most 20 parts, the last
        /// holding the rest unsplit. Example: 25 separated items give 20 parts, the twentieth
        /// containing items 20 to 25 with their separators.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] SplitValues(string s)
        {
            char[] separator = StringTable.GetString2(12850).ToCharArray();
            return s.Split(separator, 20);
        }

        /// <summary>
        /// Reads one multiline-text entity up to the GetString2(3172) tag, then builds an sdMText.
        /// The text is attached to drawArea, styled from the active text style, oriented by the OCS
        /// matrix, offset by the insertion point, justified, coloured and rebuilt. The result is
        /// null for a hidden entity or when the rebuilt text has no pieces. Otherwise it is
        /// registered in AnnotationsByHandle under its label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdMText ReadMText(StreamReader reader)
        {
            string text = "";
            Point3D insertPoint = new Point3D(0.0, 0.0, 0.0);
            double textHeight = 1.0;
            Point3D normal = new Point3D(0.0, 0.0, 1.0);
            // The layer defaults to the same string that ends the read loop.
            string layerName = StringTable.GetString2(3172);
            // -1234.0 marks that no rotation tag was read. After the loop it is replaced by the
            // angle of rotDir from sdMath.FindAngle.
            double rotation = -1234.0;
            string content = "";
            double width = 0.0;
            int colorIndex = 256;
            int attachment = 0;
            double lineSpacing = 1.0;
            string label = "";
            // Defaults to (1, 0, 0), the direction used for the angle when only the direction
            // tags, or none, are present.
            Point3D rotDir = new Point3D(1.0, 0.0, 0.0);
            string styleName = StringTable.GetString2(10302);
            ColorApplier colorApplier = new ColorApplier();
            int pendingIndex = 0;
            int layoutNumber = 0;
            bool visible = true;
            do
            {
                text = ReadCleanLine(reader);
                if (text == StringTable.GetString2(10996))
                {
                    text = ReadCleanLine(reader);
                    label = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12174))
                {
                    text = ReadRawLine(reader);
                    int hiddenFlag = ParseInt(text);
                    if (hiddenFlag == 1)
                    {
                        visible = false;
                    }
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11026))
                {
                    text = ReadRawLine(reader);
                    layoutNumber = ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11896))
                {
                    text = ReadCleanLine(reader);
                    insertPoint.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11904))
                {
                    text = ReadCleanLine(reader);
                    insertPoint.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12252))
                {
                    text = ReadCleanLine(reader);
                    insertPoint.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12276))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11260))
                {
                    text = ReadCleanLine(reader);
                    textHeight = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11268))
                {
                    text = ReadCleanLine(reader);
                    width = ParseDouble(text);
                    text = "";
                    continue;
                }
                // This tag and the GetString2(11268) tag both write width, so whichever comes last
                // in the stream wins.
                if (text == StringTable.GetString2(11292))
                {
                    text = ReadCleanLine(reader);
                    width = ParseDouble(text);
                    text = "";
                    continue;
                }
                // A second tag for the text height; as with width, the last one read wins.
                if (text == StringTable.GetString2(11400))
                {
                    text = ReadCleanLine(reader);
                    textHeight = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11276))
                {
                    text = ReadCleanLine(reader);
                    rotation = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12040))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11008))
                {
                    text = ReadRawLine(reader);
                    styleName = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11284))
                {
                    text = ReadCleanLine(reader);
                    // short.Parse throws on text that is not a 16-bit integer, and ReadMText has
                    // no try block, so such an exception reaches the caller.
                    attachment = short.Parse(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11336))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11344))
                {
                    text = ReadCleanLine(reader);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11912))
                {
                    text = ReadCleanLine(reader);
                    rotDir.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11920))
                {
                    text = ReadCleanLine(reader);
                    rotDir.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12260))
                {
                    text = ReadCleanLine(reader);
                    rotDir.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12182))
                {
                    text = ReadCleanLine(reader);
                    normal.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12192))
                {
                    text = ReadCleanLine(reader);
                    normal.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12202))
                {
                    text = ReadCleanLine(reader);
                    normal.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                // Both content tags append the raw line with no separator, in stream order.
                // Example: "Hello " then "world" gives "Hello world".
                if (text == StringTable.GetString2(10984))
                {
                    text = ReadRawLine(reader);
                    content += text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(4816))
                {
                    text = ReadRawLine(reader);
                    content += text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11014))
                {
                    text = ReadRawLine(reader);
                    layerName = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11242))
                {
                    text = ReadCleanLine(reader);
                    colorIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11384))
                {
                    text = ReadCleanLine(reader);
                    lineSpacing = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12236))
                {
                    text = ReadCleanLine(reader);
                    pendingIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                // Only tags no branch above matched get here. If ReadIntVariable does not return
                // 1, the line is dropped.
                if (ReadIntVariable(text, reader, colorApplier) == 1)
                {
                    text = "";
                    continue;
                }
            }
            while (text != StringTable.GetString2(3172));
            if (!visible)
            {
                return null;
            }
            // Attachment values 1 to 9 fill a 3×3 grid, top row to bottom and left to right within
            // a row; 0 or any other value keeps middleCenter. Example: 6 gives middleRight.
            TextJustification justification = TextJustification.middleCenter;
            if (attachment == 1)
            {
                justification = TextJustification.topLeft;
            }
            else if (attachment == 2)
            {
                justification = TextJustification.topCenter;
            }
            else if (attachment == 3)
            {
                justification = TextJustification.topRight;
            }
            else if (attachment == 4)
            {
                justification = TextJustification.middleLeft;
            }
            else if (attachment == 5)
            {
                justification = TextJustification.middleCenter;
            }
            else if (attachment == 6)
            {
                justification = TextJustification.middleRight;
            }
            else if (attachment == 7)
            {
                justification = TextJustification.bottomLeft;
            }
            else if (attachment == 8)
            {
                justification = TextJustification.bottomCenter;
            }
            else if (attachment == 9)
            {
                justification = TextJustification.bottomRight;
            }
            sdMatrix ocsMatrix = new sdMatrix();
            sdMath.GetOcsMatrix(normal, ocsMatrix);
            // The text is attached to drawArea before its style, height and geometry are set.
            sdMText sdMText = new sdMText(content, insertPoint, drawArea);
            sdMText.pendingIndex = pendingIndex;
            sdMText.viewport = FindLayoutByNumber(layoutNumber);
            drawArea.AttachEntity(sdMText);
            // A style found by name becomes drawArea.ActiveTextStyle, which is shared state. If
            // none is found, the current active style is kept. SetTextStyle and WidthScale below
            // both read the active style.
            sdTextStyle textStyle = drawArea.TextStyles.Find(styleName);
            if (textStyle != null)
            {
                drawArea.ActiveTextStyle = textStyle;
            }
            sdMText.SetTextStyle(drawArea.ActiveTextStyle);
            sdMText.TextHeight = textHeight;
            // ResetAxes sets up ocsPoints, the OCS matrix from the normal transforms them, and the
            // loop below adds insertPoint to the first four, so the offset comes after the
            // orientation.
            sdMText.ResetAxes();
            ocsMatrix = new sdMatrix();
            sdMath.GetOcsMatrix(normal, ocsMatrix);
            ocsMatrix.TransFormPts(sdMText.ocsPoints, 3);
            // Uses the -1234.0 marker: with no rotation tag, the angle comes from the direction
            // vector instead.
            if (rotation == -1234.0)
            {
                rotation = sdMath.FindAngle(rotDir);
            }
            for (int i = 0; i < 4; i++)
            {
                sdMText.ocsPoints[i].x += insertPoint.x;
                sdMText.ocsPoints[i].y += insertPoint.y;
                sdMText.ocsPoints[i].z += insertPoint.z;
            }
            sdMText.WidthScale = drawArea.ActiveTextStyle.WidthFactor;
            sdMText.LineSpacingValue = lineSpacing;
            sdMText.Label = label;
            sdMText.TextLayout.DrawArea = drawArea;
            sdMText.Justification = justification;
            sdMText.Content = content;
            sdMText.VertexList[0] = insertPoint;
            sdMText.LayerName = layerName;
            SetEntityColor(sdMText, colorIndex);
            sdMText.DimensionOwner = sdMText;
            // A width of 0.0, the value when no width tag was read, is replaced by 10000.0 before
            // the rebuild.
            if (width == 0.0)
            {
                sdMText.WidthValue = 10000.0;
            }
            else
            {
                sdMText.WidthValue = width;
            }
            // Runs after content, width, spacing, justification and style are set. ApplyLineColor
            // runs after it, so the ColorApplier comes after both the rebuild and SetEntityColor.
            sdMText.RebuildText();
            colorApplier.ApplyLineColor(sdMText);
            Point3D[] allTexturalPts = null;
            List<sdText> allTexts = sdMText.GetAllTexts(out allTexturalPts);
            // When the rebuild yields no sdText pieces, the text, already attached at
            // drawArea.AttachEntity, is disposed and null is returned.
            if (allTexts.Count == 0)
            {
                sdMText.Dispose();
                return null;
            }
            // Only an angle of exactly 0.0 takes RegenAll; any other value, including one from
            // FindAngle, goes through the Rotation setter.
            if (rotation == 0.0)
            {
                sdMText.RegenAll();
            }
            else
            {
                sdMText.Rotation = rotation;
            }
            // The key is the label read from the stream, or an empty string when no label tag
            // appeared.
            AnnotationsByHandle.Add(label, sdMText);
            return sdMText;
        }
    }
}
