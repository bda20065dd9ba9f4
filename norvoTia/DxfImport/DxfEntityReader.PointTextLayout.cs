/*
 * Reads point, text and viewport-layout entities from a line-based code/value stream, one entity
 * per call. Each reader loops: it reads a code line, matches it against string-table entries,
 * reads the value line or lines into locals, and stops when the line left over equals the end
 * entry. Codes that no branch matches go to ReadIntVariable along with a ColorApplier made for
 * that entity. ReadPoint and ReadText then set the active layer (and text style) on this.drawArea,
 * create the entity, and set pendingIndex, viewport and colour on it. ReadLayout creates nothing
 * and instead copies box settings onto an sdLayout already in the view list. The drawArea's active
 * layer and style are shared state: each reader changes them and leaves them changed.
 */
using System;
using norvoTia.sdGeometry;
using norvoTia;
using DxfEntityStore;
using norvoTia.Main;
using norvoTia.Objects;
using DxfImport;
using Resources;
using norvoTia.External.Rendering;
using norvoTia.SymbolTable;
using norvoTia.View;
using System.IO;
using System.Runtime.CompilerServices;
namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Builds an sdPoint from one point entity. It returns null when the visibility value is 1.
        /// The whole entity is still read to its end first, so the stream is positioned at the next
        /// entity either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdBase ReadPoint(StreamReader reader)
        {
            string line = "";
            // A coordinate whose code never appears stays at 0.
            Point3D position = new Point3D(0.0, 0.0, 0.0);
            new Point3D(0.0, 0.0, 1.0);
            // The default layer name is the same table entry that the loop compares against to
            // stop.
            string layerName = StringTable.GetString2(3172);
            // When no colour code is read, -1 goes to SetEntityColor unchanged, and that helper
            // decides what it means.
            int colorIndex = -1;
            // Collects whatever ReadIntVariable recognises for this entity. It is applied to the
            // point only after SetEntityColor.
            ColorApplier colorApplier = new ColorApplier();
            int viewportNumber = 0;
            int pendingIndex = 0;
            bool visible = true;
            // Each branch reads the value line for its code, then clears line so that a value
            // that happens to equal the end marker cannot end the loop.
            while (true)
            {
                line = ReadCleanLine(reader);
                // X, Y and Z each have their own branch and take one value line each, so they can
                // arrive in any order or be missing.
                if (line == StringTable.GetString2(11896))
                {
                    line = ReadCleanLine(reader);
                    position.x = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12174))
                {
                    // Only the value 1 hides the entity. Any other number, 0 included, leaves
                    // visible as true.
                    line = ReadRawLine(reader);
                    int visibility = ParseInt(line);
                    line = "";
                    if (visibility == 1)
                    {
                        visible = false;
                    }
                }
                else if (line == StringTable.GetString2(11026))
                {
                    line = ReadRawLine(reader);
                    viewportNumber = ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11904))
                {
                    line = ReadCleanLine(reader);
                    position.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12252))
                {
                    line = ReadCleanLine(reader);
                    position.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12276))
                {
                    // The value is read and thrown away, so the next pass starts on a code line.
                    line = ReadCleanLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12182))
                {
                    // The parsed number is not stored. Only the read matters here, because it
                    // keeps the stream aligned on code/value pairs.
                    line = ReadCleanLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12192))
                {
                    line = ReadCleanLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12202))
                {
                    line = ReadCleanLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11014))
                {
                    // The layer name is taken exactly as read, with no parsing.
                    line = ReadRawLine(reader);
                    layerName = line;
                    line = "";
                }
                else if (line == StringTable.GetString2(11242))
                {
                    line = ReadCleanLine(reader);
                    colorIndex = ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11276))
                {
                    line = ReadCleanLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12236))
                {
                    // Stored, then copied unchanged onto the created point.
                    line = ReadCleanLine(reader);
                    pendingIndex = ParseInt(line);
                    line = "";
                }
                else if (ReadIntVariable(line, reader, colorApplier) == 1)
                {
                    line = "";
                }
                // This is the only exit from the loop. A stream that never yields the end entry
                // keeps the loop reading.
                if (line == StringTable.GetString2(3172))
                {
                    break;
                }
            }
            // Checked only after the loop, so a hidden point still has all its lines consumed.
            if (!visible)
            {
                return null;
            }
            // Set before CreatePoint, which takes no layer argument. The drawArea keeps this layer
            // as active after the call.
            this.drawArea.ActiveLayerStr = layerName;
            sdPoint point = this.drawArea.CreatePoint(position);
            point.pendingIndex = pendingIndex;
            point.viewport = FindLayoutByNumber(viewportNumber);
            // The explicit colour index is applied first and the ColorApplier second, so the
            // applier's settings are the last ones written.
            SetEntityColor(point, colorIndex);
            colorApplier.ApplyLineColor(point);
            return point;
        }
        /// <summary>
        /// Builds an sdText from one text entity. It returns null if no content was read or if the
        /// visibility value is 1. Before creating the text it may swap the insertion point for the
        /// alignment point and map the point through an OCS matrix built from the extrusion vector.
        /// After creation it applies the generation flags, label and colours, then refreshes the
        /// text's geometry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdText ReadText(StreamReader reader)
        {
            string line = "";
            Point3D insertPoint = new Point3D(0.0, 0.0, 0.0);
            Point3D alignPoint = new Point3D(0.0, 0.0, 0.0);
            // Height and width factor default to 1 when their codes are absent.
            double height = 1.0;
            Point3D extrusion = new Point3D(0.0, 0.0, 1.0);
            string layerName = StringTable.GetString2(3172);
            double rotation = 0.0;
            string content = "";
            double widthFactor = 1.0;
            // Unlike ReadPoint, the colour index defaults to 256 when no colour code is read.
            int colorIndex = 256;
            string label = "";
            // Used only if a style with this name exists in drawArea.TextStyles. Otherwise the
            // active style is left as it was.
            string styleName = StringTable.GetString2(10302);
            int horizontalAlign = 0;
            int verticalAlign = 0;
            ColorApplier colorApplier = new ColorApplier();
            // The default 1 has neither bit 2 nor bit 4 set, so a text with no flags code is
            // neither backward nor upside down.
            int generationFlags = 1;
            int pendingIndex = 0;
            int viewportNumber = 0;
            bool visible = true;
            while (true)
            {
                line = ReadCleanLine(reader);
                // The next line goes into label and line is left holding the code just matched,
                // which is then checked against the end entry.
                if (line == StringTable.GetString2(10996))
                {
                    label = ReadCleanLine(reader);
                }
                else if (line == StringTable.GetString2(11026))
                {
                    line = ReadRawLine(reader);
                    viewportNumber = ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12174))
                {
                    line = ReadRawLine(reader);
                    int visibility = ParseInt(line);
                    line = "";
                    if (visibility == 1)
                    {
                        visible = false;
                    }
                }
                else if (line == StringTable.GetString2(11014))
                {
                    line = ReadRawLine(reader);
                    layerName = line;
                    line = "";
                }
                else if (line == StringTable.GetString2(11242))
                {
                    line = ReadRawLine(reader);
                    colorIndex = ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11896))
                {
                    // Reads x, throws away the following line, takes the next as y, then does the
                    // same for z. This assumes the y and z pairs come right after x, in that
                    // order.
                    line = ReadRawLine(reader);
                    insertPoint.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    insertPoint.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    insertPoint.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12276))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11260))
                {
                    line = ReadRawLine(reader);
                    height = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11268))
                {
                    line = ReadRawLine(reader);
                    widthFactor = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(4816))
                {
                    line = ReadRawLine(reader);
                    // Only the first content value is kept. A later one is read but dropped, and
                    // line keeps its text.
                    if (content == "")
                    {
                        content = line;
                        line = "";
                    }
                }
                else if (line == StringTable.GetString2(11276))
                {
                    line = ReadRawLine(reader);
                    rotation = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12040))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11008))
                {
                    line = ReadRawLine(reader);
                    styleName = line;
                    line = "";
                }
                else if (line == StringTable.GetString2(11284))
                {
                    line = ReadRawLine(reader);
                    // short.Parse throws on a value that is not an integer or lies outside the
                    // short range, and nothing in this method catches it. The same holds for the
                    // two alignment branches below.
                    generationFlags = short.Parse(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11336))
                {
                    line = ReadRawLine(reader);
                    horizontalAlign = short.Parse(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11344))
                {
                    line = ReadRawLine(reader);
                    verticalAlign = short.Parse(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11912))
                {
                    // Same fixed three-pair pattern as the insertion point, here filling the
                    // alignment point.
                    line = ReadRawLine(reader);
                    alignPoint.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    alignPoint.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    alignPoint.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12182))
                {
                    // Same three-pair pattern for the extrusion vector. When this code is absent,
                    // the default (0,0,1) stays.
                    line = ReadRawLine(reader);
                    extrusion.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    extrusion.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    extrusion.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12236))
                {
                    line = ReadCleanLine(reader);
                    pendingIndex = ParseInt(line);
                    line = "";
                }
                else if (ReadIntVariable(line, reader, colorApplier) == 1)
                {
                    line = "";
                }
                if (line == StringTable.GetString2(3172))
                {
                    break;
                }
            }
            // Both null returns come after the loop, so the entity's lines are already consumed.
            if (content == "")
            {
                return null;
            }
            if (!visible)
            {
                return null;
            }
            TextHoriJustification horiJustification = TextHoriJustification.Left;
            TextVertJustification vertJustification = TextVertJustification.BaseLine;
            // The alignment point replaces the insertion point when either alignment is non-zero,
            // unless horizontal is 5. For example, (h=1, v=0) uses alignPoint, (0, 0) keeps
            // insertPoint, and (5, 2) keeps insertPoint.
            if (horizontalAlign != 0 || verticalAlign != 0)
            {
                if (horizontalAlign != 5)
                {
                    insertPoint = alignPoint;
                }
            }
            // The raw integers are cast straight to the enums with no range check. The two
            // defaults just above are always overwritten.
            horiJustification = (TextHoriJustification)horizontalAlign;
            vertJustification = (TextVertJustification)verticalAlign;
            bool useOcs = false;
            sdMatrix baseMatrix = new sdMatrix();
            sdMatrix ocsMatrix = new sdMatrix();
            Point3D worldZ = new Point3D(0.0, 0.0, 1.0);
            // Measures how far the extrusion vector lies from world Z. For (0,0,1) the distance is
            // 0 and the plain path is taken. For (0,0,-1) it is 2, so the OCS matrix is built and
            // the insertion point is transformed through it.
            double extrusionDistance = extrusion.Distance(worldZ);
            if (extrusionDistance > 0.0001)
            {
                // The insertion point is moved by the OCS matrix here, and the same matrix is also
                // passed to CreateText below.
                sdMath.GetOcsMatrix(extrusion, ocsMatrix);
                ocsMatrix.TransFormPts(ref insertPoint);
                if (useOcs)
                {
                    baseMatrix.matrix4x4PreMultiply(baseMatrix.mat, ocsMatrix.mat);
                }
                useOcs = true;
            }
            else
            {
                // With no meaningful extrusion, the OCS matrix takes the base matrix's mat and
                // useOcs stays false.
                ocsMatrix.mat = baseMatrix.mat;
            }
            this.drawArea.ActiveLayerStr = layerName;
            sdText textEntity = null;
            // A style that is not found leaves drawArea.ActiveTextStyle as set by an earlier call.
            // CreateText is given no style argument.
            sdTextStyle textStyle = this.drawArea.TextStyles.Find(styleName);
            if (textStyle != null)
            {
                this.drawArea.ActiveTextStyle = textStyle;
            }
            // If UnescapeUnicode throws, a message is written to the console and the content is
            // used as read.
            try
            {
                content = UnescapeUnicode(content);
            }
            catch (Exception)
            {
                Console.WriteLine(StringTable.GetString2(13014));
            }
            // The OCS overload gets the matrix. The other overload gets rotation followed by
            // false.
            if (useOcs)
            {
                textEntity = this.drawArea.CreateText(content, insertPoint, height, widthFactor, ocsMatrix, horiJustification, vertJustification, rotation);
            }
            else
            {
                textEntity = this.drawArea.CreateText(content, insertPoint, height, widthFactor, horiJustification, vertJustification, rotation, false);
            }
            textEntity.pendingIndex = pendingIndex;
            textEntity.viewport = FindLayoutByNumber(viewportNumber);
            // Each bit is tested on its own. For example, flags 6 (2|4) sets both Backward and
            // UpsideDown, and flags 4 sets only UpsideDown.
            if ((generationFlags & 2) == 2)
            {
                textEntity.Backward = true;
            }
            if ((generationFlags & 4) == 4)
            {
                textEntity.UpsideDown = true;
            }
            // The label is an empty string unless its code was read.
            textEntity.Label = label;
            SetEntityColor(textEntity, colorIndex);
            colorApplier.ApplyLineColor(textEntity);
            // A zero rotation calls RegenAll, and any other rotation calls UpdateBounds only.
            if (rotation == 0.0)
            {
                textEntity.RegenAll();
            }
            else
            {
                textEntity.UpdateBounds();
            }
            return textEntity;
        }
        /// <summary>
        /// Reads one viewport entity and, instead of creating anything, updates an existing
        /// sdLayout from the view list. It takes the one whose DrawOrder equals the viewport number
        /// read here. Most codes are read and dropped. Only the box center, width, height, origin,
        /// scale, near offset and layer are applied, and only when viewportId is at least 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadLayout(StreamReader reader)
        {
            string line = "";
            // The center and origin start as default Point3D values, so any component not read
            // keeps that default.
            Point3D center = default(Point3D);
            new Point3D(0.0, 0.0, 1.0);
            Point3D viewTarget = default(Point3D);
            ColorApplier colorApplier = new ColorApplier();
            double width = 0.0;
            double height = 0.0;
            Point3D origin = default(Point3D);
            int viewportId = 0;
            double nearOffset = 0.0;
            // The scale defaults to 1 and the near offset to 0 when their codes are absent.
            double scale = 1.0;
            int viewportNumber = 0;
            string layerName = StringTable.GetString2(3172);
            while (true)
            {
                line = ReadCleanLine(reader);
                if (line == StringTable.GetString2(10370))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11014))
                {
                    line = ReadRawLine(reader);
                    layerName = line;
                    line = "";
                }
                else if (line == StringTable.GetString2(11056))
                {
                    // Skips every line until the closing entry appears, with no code/value pairing
                    // inside. That closing line then stays in line and goes through the end check.
                    while (true)
                    {
                        line = ReadCleanLine(reader);
                        if (line == StringTable.GetString2(10852))
                        {
                            break;
                        }
                    }
                }
                else if (line == StringTable.GetString2(11026))
                {
                    // This number chooses which view list entry is updated, matched against
                    // DrawOrder.
                    line = ReadRawLine(reader);
                    viewportNumber = ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11896))
                {
                    line = ReadRawLine(reader);
                    center.x = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11904))
                {
                    line = ReadRawLine(reader);
                    center.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12252))
                {
                    line = ReadRawLine(reader);
                    center.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11260))
                {
                    line = ReadRawLine(reader);
                    width = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11268))
                {
                    line = ReadRawLine(reader);
                    height = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12048))
                {
                    line = ReadRawLine(reader);
                    ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(13038))
                {
                    // This value serves only as the gate after the loop. It is not copied to the
                    // layout.
                    line = ReadRawLine(reader);
                    viewportId = ParseInt(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11928))
                {
                    line = ReadRawLine(reader);
                    origin.x = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11936))
                {
                    line = ReadRawLine(reader);
                    origin.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11944))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11952))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11960))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11968))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11976))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11984))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11992))
                {
                    line = ReadRawLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12000))
                {
                    line = ReadRawLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12008))
                {
                    line = ReadRawLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12016))
                {
                    line = ReadRawLine(reader);
                    viewTarget.x = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12024))
                {
                    line = ReadRawLine(reader);
                    viewTarget.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12032))
                {
                    line = ReadRawLine(reader);
                    viewTarget.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11292))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11400))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11384))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11392))
                {
                    // Becomes the layout's BaseScale.
                    line = ReadRawLine(reader);
                    scale = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11276))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12040))
                {
                    line = ReadRawLine(reader);
                    ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11336))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11836))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12948))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11036))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(4816))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11746))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11284))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11360))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12056))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12066))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12076))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12086))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12096))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12106))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12116))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12126))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12136))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12146))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(12156))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11448))
                {
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11516))
                {
                    // Becomes the layout's NearPlaneOffset.
                    line = ReadRawLine(reader);
                    nearOffset = ParseDouble(line);
                    line = "";
                }
                else if (ReadIntVariable(line, reader, colorApplier) == 1)
                {
                    line = "";
                }
                if (line == StringTable.GetString2(3172))
                {
                    break;
                }
            }
            // For example, viewportId 1 (or 0 when the code is absent) applies nothing, while
            // viewportId 2 or more goes on to search for the layout.
            if (viewportId >= 2)
            {
                sdLayout layout = null;
                // The search stops at the first view whose DrawOrder equals viewportNumber.
                for (int index = 0; index < this.drawArea.GetViewList().Count; index++)
                {
                    if (this.drawArea.GetViewList()[index].DrawOrder == viewportNumber)
                    {
                        // If that first match is not an sdLayout, the as-cast gives null and
                        // nothing is applied. The search does not go on to later views.
                        layout = (this.drawArea.GetViewList()[index] as sdLayout);
                        break;
                    }
                }
                if (layout != null)
                {
                    // Only these box settings and the outline's layer are written. Everything else
                    // on the layout keeps its current value.
                    layout.BoxCenter = center;
                    layout.BoxWidth = width;
                    layout.BoxHeight = height;
                    layout.BoxOrigin = origin;
                    layout.BaseScale = scale;
                    layout.NearPlaneOffset = nearOffset;
                    layout.GetBoxOutline().LayerName = layerName;
                }
            }
        }
    }
}
