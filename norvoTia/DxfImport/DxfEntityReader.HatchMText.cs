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
        /// Reads one pattern line of a hatch. The first line read is always taken as the angle.
        /// After that, group codes may come in any order until the closing code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPatternLine ReadPatternLine(StreamReader a)
        {
            // Every value line is read into this one variable, so each branch takes its value
            // before the loop tests it again.
            string text = null;
            sdPatternLine result = new sdPatternLine();
            text = ReadCleanLine(a);
            result.Angle = ParseDouble(text);
            // Collects any colour codes met inside the pattern line. The result is never applied
            // to a pattern line.
            ColorApplier op = new ColorApplier();
            while (true)
            {
                text = ReadCleanLine(a);
                // A return value of 1 means ReadIntVariable took this code and its value, so
                // nothing else may handle it.
                if (ReadIntVariable(text, a, op) == 1)
                {
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11400))
                {
                    text = ReadCleanLine(a);
                    result.BaseX = ParseDouble(text);
                    continue;
                }
                if (text == StringTable.GetString2(11384))
                {
                    text = ReadCleanLine(a);
                    result.BaseY = ParseDouble(text);
                    continue;
                }
                if (text == StringTable.GetString2(11392))
                {
                    text = ReadCleanLine(a);
                    result.OffsetX = ParseDouble(text);
                    continue;
                }
                if (text == StringTable.GetString2(11376))
                {
                    text = ReadCleanLine(a);
                    result.OffsetY = ParseDouble(text);
                    continue;
                }
                // This code ends the field loop. Its value line is the dash count, which is read
                // right after the loop.
                if (text == StringTable.GetString2(11448))
                {
                    break;
                }
            }
            // The dash count sets how many dash values must be found. Zero or a negative count
            // leaves Dashs empty.
            text = ReadCleanLine(a);
            int num = ParseInt(text);
            int i = 0;
            while (i < num)
            {
                // Only lines that match the dash code add a value and move the counter, so other
                // lines between dashes are passed over.
                text = ReadCleanLine(a);
                if (text == StringTable.GetString2(11352))
                {
                    text = ReadCleanLine(a);
                    result.Dashs.Add(ParseDouble(text));
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one hatch entity up to the terminator code. It builds the pattern, the boundary
        /// paths, the colour, the layer and the elevation. It returns null when the entry is hidden
        /// or when any step after parsing throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdPolyhatch ReadPolyhatch(StreamReader a)
        {
            string text = "";
            string text2 = "";
            Point3D normal = new Point3D(0.0, 0.0, 1.0);
            Point3DList point3DList = new Point3DList();
            Point3D point3D = new Point3D(0.0, 0.0, 0.0);
            int num = 0;
            // 256 is the colour index kept when the entry has no colour code.
            int num2 = 256;
            // The pen width is never read from the file, so every hatch gets width 1.
            int num3 = 1;
            string label = "";
            double x = 0.0;
            double initScale = 1.0;
            int num4 = 1;
            // These three flags keep only the first X, Y and Z of the entry. Later coordinate
            // codes with the same numbers are read and dropped, so the first point stays the
            // placement.
            bool flag = false;
            bool flag2 = false;
            bool flag3 = false;
            int pendingIndex = 0;
            Point3DList point3DList2 = new Point3DList();
            List<BoundaryPath> usefulBoundaries = new List<BoundaryPath>();
            sdHatchPattern sdHatchPattern2 = new sdHatchPattern();
            ColorApplier op = new ColorApplier();
            int num5 = 0;
            // Cleared when the visibility code reads 1. The whole entry is still read so the
            // stream stays lined up on the next entity.
            bool flag4 = true;
            string text3 = "";
            do
            {
                text = ReadCleanLine(a);
                if (text == StringTable.GetString2(11014))
                {
                    // The layer name is read raw so that spaces inside the name are kept.
                    text = ReadRawLine(a);
                    text2 = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12174))
                {
                    text = ReadRawLine(a);
                    int num6 = ParseInt(text);
                    if (num6 == 1)
                    {
                        flag4 = false;
                    }
                    continue;
                }
                if (text == StringTable.GetString2(11026))
                {
                    text = ReadRawLine(a);
                    num5 = ParseInt(text);
                    continue;
                }
                // This value is parsed and then thrown away. It only moves the reader past the
                // value line.
                if (text == StringTable.GetString2(11250))
                {
                    text = ReadRawLine(a);
                    ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(10996))
                {
                    text3 = ReadCleanLine(a);
                    continue;
                }
                if (text == StringTable.GetString2(10978))
                {
                    label = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(10414))
                {
                    text = ReadCleanLine(a);
                    num = ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11284))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12818))
                {
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12826))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                // Starts a boundary loop. Its value is the number of edges to read, and each edge
                // is a line, arc, ellipse or vertex list.
                if (text == StringTable.GetString2(12834))
                {
                    text = ReadCleanLine(a);
                    num4 = ParseInt(text);
                    text = "";
                    // Counts the edges read. The loop ends once this count reaches the declared
                    // count. With a count of zero or less, it ends after the first line.
                    int num7 = 0;
                    HatchBoundaryPath boundaryPath = new HatchBoundaryPath();
                    while (true)
                    {
                        text = ReadCleanLine(a);
                        // Each edge starts with this code, followed by its edge type from 1 to 4.
                        // Any other type number adds no edge and does not advance the count.
                        if (text == StringTable.GetString2(11336))
                        {
                            text = ReadCleanLine(a);
                            int num8 = ParseInt(text);
                            if (num8 == 1)
                            {
                                // Type 1 passes the edge count to ReadPointList. The points it
                                // returns go into one HatchLine.
                                Point3DList point3DList3 = ReadPointList(a, num4);
                                HatchLine hatchLine = new HatchLine();
                                for (int j = 0; j < point3DList3.Count; j++)
                                {
                                    hatchLine.AddPoint(point3DList3[j]);
                                }
                                boundaryPath.AddHatch(hatchLine);
                                num7++;
                            }
                            else if (num8 == 2)
                            {
                                boundaryPath.AddHatch(ReadHatchArc(a));
                                num7++;
                            }
                            else if (num8 == 3)
                            {
                                boundaryPath.AddHatch(ReadHatchEllipse(a));
                                num7++;
                            }
                            else if (num8 == 4)
                            {
                                // Type 4 is a vertex list that is turned into a single polyline
                                // edge.
                                Point3DList point3DList4 = ReadVertexList(a);
                                HatchLine hatchLine2 = new HatchLine();
                                for (int k = 0; k < point3DList4.Count; k++)
                                {
                                    hatchLine2.AddPoint(point3DList4[k]);
                                }
                                boundaryPath.AddHatch(hatchLine2);
                                num7++;
                            }
                        }
                        if (num7 >= num4)
                        {
                            break;
                        }
                    }
                    usefulBoundaries.Add(boundaryPath);
                    // This list is cleared here but never filled, so clearing it has no effect on
                    // the result.
                    point3DList2.Clear();
                    continue;
                }
                // A polyline boundary outside an edge loop. The fixed run of reads skips its flag
                // lines. The fifth line holds the vertex count for ReadBulgePolyline.
                if (text == StringTable.GetString2(11336))
                {
                    text = ReadCleanLine(a);
                    text = ReadCleanLine(a);
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = ReadCleanLine(a);
                    text = ReadCleanLine(a);
                    int num9 = ParseInt(text);
                    Point3DList point3DList5 = ReadBulgePolyline(a, num9);
                    BoundaryPathPoly boundaryPathPoly = new BoundaryPathPoly();
                    for (int l = 0; l < point3DList5.Count; l++)
                    {
                        boundaryPathPoly.AddPoint(point3DList5[l]);
                    }
                    usefulBoundaries.Add(boundaryPathPoly);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11344))
                {
                    text = ReadCleanLine(a);
                    // short.Parse throws when the value does not fit a 16-bit integer. That
                    // happens outside the try block, so the exception reaches the caller.
                    short.Parse(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11368))
                {
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11424))
                {
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12166))
                {
                    // The pattern angle. It is later passed both to NormalizePatternLines and to
                    // patternAngle.
                    text = ReadCleanLine(a);
                    x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11268))
                {
                    // The pattern scale. It defaults to 1 when the code is missing.
                    text = ReadCleanLine(a);
                    initScale = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11432))
                {
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11440))
                {
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                // Each pattern line block is read completely by ReadPatternLine. The lines are
                // kept in the order they appear in the file.
                if (text == StringTable.GetString2(12750))
                {
                    sdPatternLine value = ReadPatternLine(a);
                    sdHatchPattern2.patternLines.Add(value);
                    continue;
                }
                if (text == StringTable.GetString2(12786))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12842))
                {
                    text = ReadCleanLine(a);
                    ParseInt(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11896))
                {
                    text = ReadCleanLine(a);
                    if (!flag)
                    {
                        point3D.x = ParseDouble(text);
                        flag = true;
                    }
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11904))
                {
                    text = ReadCleanLine(a);
                    if (!flag2)
                    {
                        point3D.y = ParseDouble(text);
                        flag2 = true;
                    }
                    text = "";
                    continue;
                }
                // Only the first Z both completes the placement point and stores a copy of it. The
                // copy keeps later edits to point3D from reaching the list.
                if (text == StringTable.GetString2(12252))
                {
                    text = ReadCleanLine(a);
                    if (!flag3)
                    {
                        point3D.z = ParseDouble(text);
                        point3DList.Add(new Point3D(point3D));
                        flag3 = true;
                    }
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12182))
                {
                    text = ReadCleanLine(a);
                    normal.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12192))
                {
                    text = ReadCleanLine(a);
                    normal.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12202))
                {
                    text = ReadCleanLine(a);
                    normal.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11242))
                {
                    text = ReadCleanLine(a);
                    num2 = ParseInt(text);
                    text = "";
                    continue;
                }
                // These pattern codes can also show up at entity level. They are read past here so
                // that their value lines are not taken as group codes.
                if (text == StringTable.GetString2(11448))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11400))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11384))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11392))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11376))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11352))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12236))
                {
                    text = ReadCleanLine(a);
                    pendingIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                // Any code not matched above is offered to ReadIntVariable. If it returns anything
                // other than 1, the line is dropped without its value being consumed.
                if (ReadIntVariable(text, a, op) == 1)
                {
                    text = "";
                    continue;
                }
            }
            while (text != StringTable.GetString2(3172));
            // A hidden entry yields null only after its codes have all been read, so the next
            // entity starts at the right line.
            if (!flag4)
            {
                return null;
            }
            try
            {
                sdPolyhatch result = null;
                sdHatchPattern2.patternName = label;
                // The pattern is added to the drawing before it is normalized or used. If a later
                // step throws, it stays in the list.
                drawArea.HatchPatterns.Add(sdHatchPattern2);
                sdHatchPattern2.NormalizePatternLines(x, initScale);
                result = new sdPolyhatch(sdHatchPattern2);
                result.pendingIndex = pendingIndex;
                result.viewport = FindLayoutByNumber(num5);
                result.Label = text3;
                // A value of 1 for this code makes the hatch solid. Any other value, including a
                // missing code, makes it a pattern fill.
                if (num == 1)
                {
                    result.SetSolidFlag(true);
                }
                else
                {
                    result.SetSolidFlag(false);
                }
                result.PenWidth = num3;
                // Switches the drawing's active layer as a side effect. Later entities can see
                // this layer.
                drawArea.ActiveLayerStr = text2;
                result.document = drawArea;
                result.LayerName = text2;
                for (int m = 0; m < usefulBoundaries.Count; m++)
                {
                    result.AddPolyPath(usefulBoundaries[m]);
                }
                // The colour index is applied first. The colours collected by ReadIntVariable are
                // applied afterwards and can override it.
                SetEntityColor(result, num2);
                op.ApplyLineColor(result);
                sdMatrix sdMatrix2 = new sdMatrix();
                // The boundaries were read in the entity's own coordinate system. This matrix
                // moves them by the extrusion normal and lifts them by the first Z read, as the
                // elevation.
                sdMath.GetOcsMatrix(normal, sdMatrix2);
                sdMatrix2.Translate(0.0, 0.0, point3D.z);
                result.ApplyMatrix(sdMatrix2);
                result.patternAngle = x;
                result.patternScale = initScale;
                // The fill is rebuilt later, after all properties above are set.
                result.MarkRegenPending();
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Splits on any of the separator characters into at most 20 pieces. Any text past the 19th
        /// separator stays in the last piece.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] SplitValues(string s)
        {
            string s2 = StringTable.GetString2(12850);
            char[] separator = s2.ToCharArray();
            return s.Split(separator, 20);
        }

        /// <summary>
        /// Reads one multi-line text entity up to the terminator code. It returns null when the
        /// entry is hidden or yields no text lines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdMText ReadMText(StreamReader a)
        {
            string text = "";
            Point3D point3D = new Point3D(0.0, 0.0, 0.0);
            double textHeight = 1.0;
            Point3D normal = new Point3D(0.0, 0.0, 1.0);
            // The layer name starts as the terminator string and keeps that value when no layer
            // code is present.
            string text2 = StringTable.GetString2(3172);
            // -1234 is a marker meaning no rotation code was read. In that case the rotation is
            // worked out from the direction vector.
            double num = -1234.0;
            string text3 = "";
            // A width of 0 means no width code was read. It is replaced by 10000 further on.
            double width = 0.0;
            int colorIndex = 256;
            int num2 = 0;
            double reactorScale = 1.0;
            string label = "";
            Point3D rotDir = new Point3D(1.0, 0.0, 0.0);
            // The style name used for lookup. A name that is not found leaves the current active
            // style in place.
            string layer = StringTable.GetString2(10302);
            ColorApplier op = new ColorApplier();
            int pendingIndex = 0;
            int num3 = 0;
            bool flag = true;
            do
            {
                text = ReadCleanLine(a);
                if (text == StringTable.GetString2(10996))
                {
                    text = ReadCleanLine(a);
                    label = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12174))
                {
                    text = ReadRawLine(a);
                    int num4 = ParseInt(text);
                    if (num4 == 1)
                    {
                        flag = false;
                    }
                    continue;
                }
                if (text == StringTable.GetString2(11026))
                {
                    text = ReadRawLine(a);
                    num3 = ParseInt(text);
                    continue;
                }
                if (text == StringTable.GetString2(11896))
                {
                    text = ReadCleanLine(a);
                    point3D.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11904))
                {
                    text = ReadCleanLine(a);
                    point3D.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12252))
                {
                    text = ReadCleanLine(a);
                    point3D.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12276))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11260))
                {
                    text = ReadCleanLine(a);
                    textHeight = ParseDouble(text);
                    text = "";
                    continue;
                }
                // Both width codes write the same field. Whichever comes later in the file wins.
                if (text == StringTable.GetString2(11268))
                {
                    text = ReadCleanLine(a);
                    width = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11292))
                {
                    text = ReadCleanLine(a);
                    width = ParseDouble(text);
                    text = "";
                    continue;
                }
                // This code also sets the height. Between it and the height code above, the later
                // one in the file wins.
                if (text == StringTable.GetString2(11400))
                {
                    text = ReadCleanLine(a);
                    textHeight = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11276))
                {
                    text = ReadCleanLine(a);
                    num = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12040))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11008))
                {
                    text = ReadRawLine(a);
                    layer = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11284))
                {
                    text = ReadCleanLine(a);
                    // The justification value is parsed as a 16-bit integer. A value out of range
                    // throws and stops this read.
                    num2 = short.Parse(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11336))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11344))
                {
                    text = ReadCleanLine(a);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11912))
                {
                    text = ReadCleanLine(a);
                    rotDir.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11920))
                {
                    text = ReadCleanLine(a);
                    rotDir.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12260))
                {
                    text = ReadCleanLine(a);
                    rotDir.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12182))
                {
                    text = ReadCleanLine(a);
                    normal.x = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12192))
                {
                    text = ReadCleanLine(a);
                    normal.y = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12202))
                {
                    text = ReadCleanLine(a);
                    normal.z = ParseDouble(text);
                    text = "";
                    continue;
                }
                // The text arrives in chunks under two codes. The chunks are joined in file order
                // with no separator.
                if (text == StringTable.GetString2(10984))
                {
                    text = ReadRawLine(a);
                    text3 += text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(4816))
                {
                    text = ReadRawLine(a);
                    text3 += text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11014))
                {
                    text = ReadRawLine(a);
                    text2 = text;
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(11242))
                {
                    text = ReadCleanLine(a);
                    colorIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                // Feeds LineSpacingValue and defaults to 1.
                if (text == StringTable.GetString2(11384))
                {
                    text = ReadCleanLine(a);
                    reactorScale = ParseDouble(text);
                    text = "";
                    continue;
                }
                if (text == StringTable.GetString2(12236))
                {
                    text = ReadCleanLine(a);
                    pendingIndex = ParseInt(text);
                    text = "";
                    continue;
                }
                if (ReadIntVariable(text, a, op) == 1)
                {
                    text = "";
                    continue;
                }
            }
            while (text != StringTable.GetString2(3172));
            if (!flag)
            {
                return null;
            }
            // Values 1 to 9 map in rows: top, middle, then bottom, each left to right. A missing
            // value or any other value gives middle centre.
            TextJustification justification = TextJustification.middleCenter;
            if (num2 == 1)
            {
                justification = TextJustification.topLeft;
            }
            else if (num2 == 2)
            {
                justification = TextJustification.topCenter;
            }
            else if (num2 == 3)
            {
                justification = TextJustification.topRight;
            }
            else if (num2 == 4)
            {
                justification = TextJustification.middleLeft;
            }
            else if (num2 == 5)
            {
                justification = TextJustification.middleCenter;
            }
            else if (num2 == 6)
            {
                justification = TextJustification.middleRight;
            }
            else if (num2 == 7)
            {
                justification = TextJustification.bottomLeft;
            }
            else if (num2 == 8)
            {
                justification = TextJustification.bottomCenter;
            }
            else if (num2 == 9)
            {
                justification = TextJustification.bottomRight;
            }
            sdMatrix sdMatrix2 = new sdMatrix();
            sdMath.GetOcsMatrix(normal, sdMatrix2);
            sdMText sdMText = new sdMText(text3, point3D, drawArea);
            sdMText.pendingIndex = pendingIndex;
            sdMText.viewport = FindLayoutByNumber(num3);
            // The text is attached to the drawing before its style and size are set. Disposing it
            // further on is the only way it gets released here.
            drawArea.AttachEntity(sdMText);
            sdTextStyle sdTextStyle2 = drawArea.TextStyles.Find(layer);
            if (sdTextStyle2 != null)
            {
                // A style found here becomes the drawing's active style and stays active for later
                // entities.
                drawArea.ActiveTextStyle = sdTextStyle2;
            }
            sdMText.SetTextStyle(drawArea.ActiveTextStyle);
            sdMText.TextHeight = textHeight;
            // The axes are reset using the new height. They are then taken into the normal's
            // coordinate system before the insertion point is added.
            sdMText.ResetAxes();
            sdMatrix2 = new sdMatrix();
            sdMath.GetOcsMatrix(normal, sdMatrix2);
            sdMatrix2.TransFormPts(sdMText.ocsPoints, 3);
            // No rotation code was read, so the angle comes from the X direction vector. The
            // default direction (1, 0, 0) gives the angle of the X axis.
            if (num == -1234.0)
            {
                num = sdMath.FindAngle(rotDir);
            }
            // All four corner points are moved by the insertion point. For example, a corner at
            // (2, 0, 0) with insertion (10, 5, 0) becomes (12, 5, 0).
            for (int i = 0; i < 4; i++)
            {
                sdMText.ocsPoints[i].x += point3D.x;
                sdMText.ocsPoints[i].y += point3D.y;
                sdMText.ocsPoints[i].z += point3D.z;
            }
            // The width factor always comes from the active style, even when the lookup above
            // found no match.
            sdMText.WidthScale = drawArea.ActiveTextStyle.WidthFactor;
            sdMText.LineSpacingValue = reactorScale;
            sdMText.Label = label;
            sdMText.TextLayout.DrawArea = drawArea;
            sdMText.Justification = justification;
            sdMText.Content = text3;
            sdMText.VertexList[0] = point3D;
            sdMText.LayerName = text2;
            SetEntityColor(sdMText, colorIndex);
            sdMText.DimensionOwner = sdMText;
            // A zero width is treated as no wrap width, so a large value keeps the lines from
            // breaking.
            if (width == 0.0)
            {
                sdMText.WidthValue = 10000.0;
            }
            else
            {
                sdMText.WidthValue = width;
            }
            sdMText.RebuildText();
            op.ApplyLineColor(sdMText);
            Point3D[] allTexturalPts = null;
            // Text that splits into no lines is disposed. It returns null and is never cached.
            List<sdText> allTexts = sdMText.GetAllTexts(out allTexturalPts);
            if (allTexts.Count == 0)
            {
                sdMText.Dispose();
                return null;
            }
            // A zero angle needs only a regeneration. Any other angle is set through Rotation,
            // which is expected to regenerate the text itself.
            if (num == 0.0)
            {
                sdMText.RegenAll();
            }
            else
            {
                sdMText.Rotation = num;
            }
            // The text is cached under its handle, which was read into label.
            LineTypeCache.Add(label, sdMText);
            return sdMText;
        }
    }
}
