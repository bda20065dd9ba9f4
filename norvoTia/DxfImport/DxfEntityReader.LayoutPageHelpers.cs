/*
 * Reads one layout page record from a line-based DXF-style text stream and applies it to the
 * matching view, and provides the text, arc, colour and line-reading helpers that this reader
 * uses. ReadLayoutPage reads a code line with ReadCleanLine, which strips spaces, then takes the
 * value lines after it, mostly with ReadRawLine, which keeps them as stored. It holds margins,
 * page size, corners and camera points in locals until the end code. It then copies them into the
 * sdLayout in drawArea's view list whose CurrentId equals the id it read. CreateBulgeArc also
 * works through drawArea, and ParseRecord hands its arguments on to ReadIntVariable unchanged.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.View;
using Resources;
using ColorPalettes;
using Geometry;
using DxfEntityStore;

namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Loops until the end code is seen; each branch consumes exactly the value lines that
        /// belong to its code, so the next ReadCleanLine lands on a code again. If the stream ends
        /// first, ReadCleanLine throws ArgumentException on the next pass, because ReadRawLine
        /// returns "" at the end rather than throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void ReadLayoutPage(StreamReader reader)
        {   string line = "";
            // Defaults kept when the record has no code for a margin; all four margins start from
            // the same value.
            double marginLeft = 0.1249999981226883;
            double marginTop = 0.1249999981226883;
            double marginRight = 0.1249999981226883;
            double marginBottom = 0.1249999981226883;
            // Default page width and height, replaced only when their codes appear inside the
            // nested page block.
            double pageWidth = 8.46456692913386;
            double pageHeight = 10.984251968503937;
            // No branch below assigns these four values, so the layout receives them exactly as
            // initialised here.
            double tiltAngle = 0.1249999981226883;
            double spinSpeed = 0.1249999981226883;
            double lastTime = 0.1249999981226883;
            double dragDistance = 0.1249999981226883;
            Point2D screenOffset = new Point2D();
            Point2D endCorner = new Point2D();
            Point3D cameraPosition = new Point3D();
            Point3D cameraTarget = new Point3D();
            Point3D lightPosition = new Point3D();
            double nearPlaneOffset = 0.0;
            Point3D lastSpinPoint = new Point3D();
            Point3D ignoredPoint = new Point3D();
            Point3D selectionCorner = new Point3D();
            // No branch assigns activeHandle either, so the layout always gets 0.
            int activeHandle = 0;
            string layoutName = "";
            // Chooses the target view after parsing; if no id code appears it stays 0 and a view
            // whose CurrentId is 0 is matched.
            int currentId = 0;
            int clickCount = 0;
            int orientation = 0;
            Point2D startCorner = new Point2D(0.0, 0.0);
            new ColorApplier();
            do
            {  
                // Codes are compared after ReadCleanLine removes every space, so a padded code
                // line still matches its StringTable entry.
                line = ReadCleanLine(reader);
                if (line == StringTable.GetString2(10996))
                {  
                    // The id is read raw, with spaces kept, before ParseInt.
                    line = ReadRawLine(reader);
                    currentId = ParseInt(line);
                    // Clearing line after each value keeps value text from being tested against
                    // the end code in the loop condition; a value equal to that code would
                    // otherwise end the record early.
                    line = "";
                }
                else if (line == StringTable.GetString2(10978))
                { 
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11056))
                { 
                    // Skips every line up to the closing marker. line keeps that marker, and the
                    // outer condition tests it against the end code. A missing marker ends in the
                    // exception from ReadCleanLine at the end of the stream.
                    do
                    { 
                        line = ReadCleanLine(reader);
                    }
                    while (line != StringTable.GetString2(10852));
                }
                else if (line == StringTable.GetString2(11026))
                { 
                    line = ReadCleanLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(10370))
                {
                    // The nested page block is parsed only if the very next code opens it; any
                    // other line read here is simply left for the outer condition.
                    line = ReadCleanLine(reader);
                    if (line == StringTable.GetString2(13046))
                    {
                        // Runs until the block's closing code. Each branch reads one value line,
                        // and most are read with spaces stripped, unlike the outer branches.
                        while (line != StringTable.GetString2(13092))
                        {
                            line = ReadCleanLine(reader);
                            if (line == StringTable.GetString2(4816))
                            {
                                // This code is passed over without consuming a value line, so the
                                // line after it is read as the next code.
                                continue;
                            }
                            if (line == StringTable.GetString2(10978))
                            {  
                                // Codes whose values are read only to keep the stream aligned;
                                // nothing is stored.
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(10990))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11002))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11260))
                            {   
                                line = ReadCleanLine(reader);
                                // Margins are the only values here read with ReadCleanLine and
                                // parsed, so spaces inside the number are removed before
                                // ParseDouble.
                                marginLeft = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11268))
                            {   
                                line = ReadCleanLine(reader);
                                marginBottom = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11292))
                            {   
                                line = ReadCleanLine(reader);
                                marginRight = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11400))
                            {   
                                line = ReadCleanLine(reader);
                                marginTop = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11384))
                            {   
                                line = ReadCleanLine(reader);
                                // Page width and height replace the defaults set at the top of the
                                // method.
                                pageWidth = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11392))
                            {   
                                line = ReadCleanLine(reader);
                                pageHeight = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11376))
                            {   
                                // Another run of codes whose single value is consumed and dropped.
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11408))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11416))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11352))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11456))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11466))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11476))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11486))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(10414))
                            {   
                                line = ReadCleanLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11336))
                            {   
                                line = ReadCleanLine(reader);
                                // clickCount is parsed from the space-stripped line, while
                                // orientation below is parsed from the raw line.
                                clickCount = ParseInt(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11344))
                            {   
                                line = ReadRawLine(reader);
                                orientation = ParseInt(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11360))
                            {   
                                // From here the skipped values are read with ReadRawLine, which
                                // returns "" instead of throwing at the end of the stream.
                                line = ReadRawLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11008))
                            {   
                                line = ReadRawLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11368))
                            {   
                                line = ReadRawLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11526))
                            {   
                                line = ReadRawLine(reader);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11536))
                            {   
                                line = ReadRawLine(reader);
                                // The x and y of startCorner come from separate codes, so either
                                // may be missing and keep its 0.0.
                                startCorner.x = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(13082))
                            {   
                                line = ReadRawLine(reader);
                                startCorner.y = ParseDouble(line);
                                line = "";
                            }
                        }
                    }
                }
                else if (line == StringTable.GetString2(4816))
                { 
                    // The name is read with ReadCleanLine, so every space in it is removed, and a
                    // name longer than 90 characters becomes the fixed replacement string.
                    layoutName = ReadCleanLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(10414))
                { 
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11284))
                { 
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11896))
                {   
                    // A 2D point takes three lines: the x value, the y code (read but not checked)
                    // and the y value. The x and y codes must therefore be adjacent and in that
                    // order.
                    line = ReadRawLine(reader);
                    screenOffset.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    screenOffset.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11912))
                {   
                    line = ReadRawLine(reader);
                    endCorner.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    endCorner.y = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11928))
                {   
                    // A 3D point takes five lines, with the y and z code lines skipped unchecked
                    // between the x, y and z values.
                    line = ReadRawLine(reader);
                    cameraPosition.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    cameraPosition.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    cameraPosition.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11960))
                {   
                    line = ReadRawLine(reader);
                    cameraTarget.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    cameraTarget.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    cameraTarget.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11976))
                {   
                    line = ReadRawLine(reader);
                    lightPosition.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    lightPosition.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    lightPosition.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11516))
                {   
                    line = ReadRawLine(reader);
                    // nearPlaneOffset is a single value and is copied to the layout as read.
                    nearPlaneOffset = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11944))
                {   
                    line = ReadRawLine(reader);
                    lastSpinPoint.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    lastSpinPoint.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    lastSpinPoint.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11992))
                {   
                    // ignoredPoint is parsed only so its five lines are consumed; it is not copied
                    // to the layout.
                    line = ReadRawLine(reader);
                    ignoredPoint.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    ignoredPoint.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    ignoredPoint.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(12016))
                {   
                    // selectionCorner is read like the other 3D points and stored on the layout as
                    // SelectionCorner.
                    line = ReadRawLine(reader);
                    selectionCorner.x = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    selectionCorner.y = ParseDouble(line);
                    line = ReadRawLine(reader);
                    line = ReadRawLine(reader);
                    selectionCorner.z = ParseDouble(line);
                    line = "";
                }
                else if (line == StringTable.GetString2(11424))
                { 
                    // These remaining codes each consume one raw value line and store nothing.
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11026))
                { 
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(13116))
                { 
                    line = ReadRawLine(reader);
                    line = "";
                }
            }
            while (line != StringTable.GetString2(3172));
            // Stops at the first view whose CurrentId matches. If that view is not an sdLayout,
            // the as cast gives null and nothing is applied, even if a later view would be a
            // layout.
            sdLayout layout = null;
            for (int index = 0; index < drawArea.GetViewList().Count; index++)
            {  
                if (drawArea.GetViewList()[index].CurrentId == currentId)
                { 
                    layout = drawArea.GetViewList()[index] as sdLayout;
                    break;
                }
            }
            // Without a match, every parsed value is dropped without an error.
            if (layout != null)
            { 
                layout.MarginLeft = marginLeft;
                layout.MarginTop = marginTop;
                layout.MarginRight = marginRight;
                layout.MarginBottom = marginBottom;
                layout.PageWidth = pageWidth;
                layout.PageHeight = pageHeight;
                layout.TiltAngle = tiltAngle;
                layout.SpinSpeed = spinSpeed;
                layout.LastTime = lastTime;
                layout.DragDistance = dragDistance;
                layout.StartCorner = startCorner;
                layout.ScreenOffset = screenOffset;
                layout.EndCorner = endCorner;
                layout.CameraPosition = cameraPosition;
                layout.CameraTarget = cameraTarget;
                layout.LightPosition = lightPosition;
                layout.NearPlaneOffset = nearPlaneOffset;
                layout.LastSpinPoint = lastSpinPoint;
                layout.SelectionCorner = selectionCorner;
                layout.ActiveHandle = activeHandle;
                // The layout name is the space-stripped text read for the name code, or "" if that
                // code never appeared.
                layout.Name = layoutName;
                layout.ClickCount = clickCount;
                layout.Orientation = orientation;
            }
        }
        /// <summary>
        /// Replaces each backslash-U+ sequence of four hex digits with that character. For example,
        /// "A\U+00E9B" yields "A", the char 0xE9 and "B". Four non-hex characters make int.Parse
        /// throw FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static string UnescapeUnicode(string text)
        {   
            string result = "";
            for (int index = 0; index < text.Length; index++)
            {   
                if (text[index] == '\\')
                {   
                    // The bounds check comes first so that text[index + 1] and text[index + 2] are
                    // never read past the end.
                    if (index + 2 < text.Length && text[index + 1] == 'U' && text[index + 2] == '+')
                    {   
                        // Moves past the backslash, U and plus so that index points at the first
                        // hex digit.
                        index += 3;
                        string hexDigits = "";
                        while (index < text.Length && text[index] != '\\')
                        {
                            hexDigits += text[index];
                            // Breaking before index++ leaves index on the fourth digit; the for
                            // loop's increment then steps past it.
                            if (hexDigits.Length == 4)
                            {
                                break;
                            }
                            index++;
                        }
                        if (hexDigits.Length == 4)
                        {   
                            result += (char)int.Parse(hexDigits, NumberStyles.HexNumber);
                        }
                        else
                        {
                            // A short run, such as "\U+4F\X", appends a fixed string followed by
                            // the digits collected, here "4F".
                            result = result + StringTable.GetString2(13126) + hexDigits;
                            if (index < text.Length && text[index] == '\\')
                            {
                                // Stepping back onto the backslash lets the for increment return
                                // to it, so the next escape is still decoded.
                                index--;
                            }
                        }
                    }
                    else
                    {
                        // Any other backslash is replaced by a fixed string, and the character
                        // after it is processed normally on the next pass.
                        result += StringTable.GetString2(9916);
                    }
                }
                else
                {
                    result += text[index];
                }
            }
            return result;
        }       
        /// <summary>
        /// Builds an arc from chord end points start and end and a bulge; returns null when the points
        /// coincide, since the chord length is then zero and the radius formula would divide by it.
        /// Only the x and y of start and end shape the arc; the centre takes start.z.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  public ArcEntity CreateBulgeArc(Point3D start, Point3D end, sdMatrix matrix, double bulge)
        {   Line2D chord = new Line2D(new Point2D(start.x, start.y), new Point2D(end.x, end.y));
            Point3D center = new Point3D();
            double radius = 0.0;
            double startAngle = 0.0;
            double endAngle = 0.0;
            double chordLength = start.Distance(end);
            if (chordLength == 0.0)
            { 
                return null;
            }
            
            Point3D chordMiddle = start.midPoint(end);
            // Sagitta is the arc's height above the chord midpoint. For start (0,0), end (2,0) and
            // bulge 1, the chord is 2 and the sagitta 1.
            double sagitta = (bulge * chordLength) / 2.0;
            // Radius comes from r = ((c/2)² + s²) / (2s). In the example (1 + 1) / 2 gives 1, a
            // half circle. Bulge 0 gives s = 0, and the double division yields an infinite radius
            // rather than an exception.
            radius = ((((chordLength / 2.0) * (chordLength / 2.0)) + (sagitta * sagitta)) / (2.0 * sagitta));
            // radius − sagitta is the centre's distance from the chord; in the example it is 1 − 1
            // = 0, so the centre is the midpoint (1,0).
            Line2D centerLine = chord.Rotate(90.0, radius - sagitta);
            // Moves the rotated line so that it starts from the chord midpoint and not from start.
            centerLine.Move(new Point2D(chordMiddle.x - start.x, chordMiddle.Y - start.Y));
            center = new Point3D(centerLine.End.x, centerLine.End.Y, start.z);
            Point3D toStart = start - center;
            Point3D toEnd = end - center;
            // Both angles are measured from the centre, so the arc runs from the start point's
            // direction to the end point's direction.
            startAngle = sdMath.FindAngle(toStart);
            endAngle = sdMath.FindAngle(toEnd);
            double swap = 0.0;
            // A negative bulge makes both sagitta and radius negative. Swapping the angles
            // reverses the sweep, and Math.Abs below restores a positive radius.
            if (bulge < 0.0)
            {
                swap = startAngle;
                startAngle = endAngle;
                endAngle = swap;
            }
            // drawArea builds the arc entity from the centre, angles, radius and the caller's
            // matrix.
            ArcEntity arc = drawArea.CreateArc(center, startAngle, endAngle, System.Math.Abs(radius), matrix);
            // The exact end points are written back over the computed ones so rounding in the
            // angles cannot leave a gap at start or end. Slots 0 and 2 are the only vertices replaced.
            arc.VertexList[0] = start;
            arc.VertexList[2] = end;
            return arc;
        }   
        /// <summary>
        /// Both colour helpers delegate to IndexedColorPalette and pass area along, so the result
        /// may depend on that draw area.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static Color GetColorByIndex(int colorIndex, sdDrawArea area)
        {
            return IndexedColorPalette.GetColor(colorIndex, area);
        }      
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static int GetColorIndex(Color color, sdDrawArea area)
        {
            return IndexedColorPalette.FindNearestIndex(color, area);
        }       
        /// <summary>
        /// Expects components from 0 to 255 and scales them to 0–1. Value and saturation come out
        /// in 0–1 and hue in degrees from 0 to under 360. Note that value precedes saturation in
        /// the parameter list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void RgbToHsv(Offset3D rgb, ref double hue, ref double value, ref double saturation)
        { 
            double red = rgb.CoordinateX / 255.0;
            double green = rgb.CoordinateY / 255.0;
            double blue = rgb.CoordinateZ / 255.0;
            double min = System.Math.Min(System.Math.Min(red, green), blue);
            double max = System.Math.Max(System.Math.Max(red, green), blue);
            value = max;
            double range = max - min;
            // Black or any grey has no hue; both are set to 0, which also avoids dividing by a
            // zero max or range.
            if (max == 0.0 || range == 0.0)
            {
                saturation = 0.0;
                hue = 0.0;
            }
            else
            {
                saturation = range / max;
                // Picks the sector by the largest component. For (0,0,255), blue is largest and
                // the hue is 4 + 0 = 4 sectors, or 240 degrees.
                if (red == max)
                {
                    hue = (green - blue) / range;
                }
                else if (green == max)
                {
                    hue = 2.0 + (blue - red) / range;
                }
                else
                {
                    hue = 4.0 + (red - green) / range;
                }
            }
            // Sectors become degrees. For (255,0,128), red is largest and (0 − 0.502) / 1 × 60 ≈
            // −30.1, which the wrap below turns into 329.9.
            hue *= 60.0;
            if (hue < 0.0)
            {
                hue += 360.0;
            }
       }       
        /// <summary>
        /// Unlike RgbToHsv, components are not scaled, and the 0.5 and 2.0 in the formulas assume
        /// inputs already in 0–1. Hue is in degrees, and saturation comes before lightness in the
        /// output order only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static void RgbToHsl(Offset3D rgb, ref double hue, ref double lightness, ref double saturation)
        {   Offset3D distance = new Offset3D();
            double max = System.Math.Max(rgb.CoordinateX, System.Math.Max(rgb.CoordinateY, rgb.CoordinateZ));
            double min = System.Math.Min(rgb.CoordinateX, System.Math.Min(rgb.CoordinateY, rgb.CoordinateZ));
            lightness = (max + min) / 2.0;
            // For a grey, saturation is 0 and the method returns before setting hue, so hue keeps
            // whatever the caller passed in.
            if (max == min)
            {
                saturation = 0.0;
                return;
            }
            if (lightness <= 0.5)
            {
                saturation = (max - min) / (max + min);
            }
            else
            {
                saturation = (max - min) / (2.0 - max - min);
            }
            // Each distance is how far a component falls below the maximum, as a share of the
            // range. For (0,1,0) the distances are 1, 0 and 1, which gives hue 2 + 1 − 1 = 2, or
            // 120 degrees.
            distance.CoordinateX = (max - rgb.CoordinateX) / (max - min);
            distance.CoordinateY = (max - rgb.CoordinateY) / (max - min);
            distance.CoordinateZ = (max - rgb.CoordinateZ) / (max - min);
            if (rgb.CoordinateX == max)
            {
                hue = distance.CoordinateZ - distance.CoordinateY;
            }
            else if (rgb.CoordinateY == max)
            { 
                hue = 2.0 + distance.CoordinateX - distance.CoordinateZ;
            }
            else if (rgb.CoordinateZ == max)
            {
                hue = 4.0 + distance.CoordinateY - distance.CoordinateX;
            }
            hue *= 60.0;
            if (hue < 0.0)
            {
                hue += 360.0;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCleanLine(StreamReader reader)
        {
            // Throws at the end of the stream, which is what stops ReadLayoutPage's loops when an
            // expected marker never comes.
            if (reader.EndOfStream)
            {
                throw new ArgumentException(StringTable.GetString2(13136));
            }
            string text = reader.ReadLine();
            if (text == null)
            {
                return "";
            }
            int length = text.Length;
            // Lines over 90 characters are not returned; a fixed string from the StringTable is
            // returned in their place.
            if (length > 90)
            {
                return StringTable.GetString2(13178);
            }
            // Walks backwards so each Remove shifts only characters already checked. Only the
            // space character is removed, so "  10 " becomes "10" while tabs remain.
            for (int i = length - 1; i >= 0; i--)
            {
                if (text[i] == ' ')
                {
                    text = text.Remove(i, 1);
                }
            }
            return text;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadRawLine(StreamReader reader)
        {
            // Returns the line exactly as stored, spaces included, and "" at the end of the stream
            // instead of throwing.
            string text = reader.ReadLine();
            if (text == null)
            {
                return "";
            }
            return text;
        }       
        /// <summary>
        /// Passes its arguments unchanged to ReadIntVariable and returns its result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  public int ParseRecord(string line, StreamReader reader, ColorApplier colorApplier)
        { return ReadIntVariable(line, reader, colorApplier); }
    }
}
