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
        /// Reads a layout's page and view values line by line until the end marker, then copies
        /// them to the view whose CurrentId equals the id read from the file. If no view matches,
        /// everything that was read is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void LoadLayer(StreamReader reader)
        {   string line = "";
            // Default margins and page size, kept whenever the file leaves out a matching code.
            double marginLeft = 0.1249999981226883;
            double marginTop = 0.1249999981226883;
            double majorGridStepY = 0.1249999981226883;
            double majorGridStepX = 0.1249999981226883;
            double pageWidth = 8.46456692913386;
            double pageHeight = 10.984251968503937;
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
            int activeHandle = 0;
            string layoutName = "";
            int currentId = 0;
            int clickCount = 0;
            int orientation = 0;
            Point2D startCorner = new Point2D(0.0, 0.0);
            new ColorApplier();
            // Each code line is read first; for known codes the value on the following line or
            // lines is then read. Unknown lines are passed over and read as the next code.
            do
            {  
                line = ReadCleanLine(reader);
                if (line == StringTable.GetString2(10996))
                {  
                    line = ReadRawLine(reader);
                    currentId = ParseInt(line);
                    // The line is cleared after each value so that a value can never match the
                    // loop's end test.
                    line = "";
                }
                else if (line == StringTable.GetString2(10978))
                { 
                    line = ReadRawLine(reader);
                    line = "";
                }
                else if (line == StringTable.GetString2(11056))
                { 
                    // Skips every line up to the closing marker. If the marker never comes,
                    // ReadCleanLine throws at the end of the stream.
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
                    line = ReadCleanLine(reader);
                    if (line == StringTable.GetString2(13046))
                    {
                        // Inner block of page settings, read until its own end marker.
                        while (line != StringTable.GetString2(13092))
                        {
                            line = ReadCleanLine(reader);
                            if (line == StringTable.GetString2(4816))
                            {
                                // Skips this code inside the block without reading a value for it.
                                continue;
                            }
                            if (line == StringTable.GetString2(10978))
                            {  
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
                                marginLeft = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11268))
                            {   
                                line = ReadCleanLine(reader);
                                majorGridStepX = ParseDouble(line);
                                line = "";
                            }
                            else if (line == StringTable.GetString2(11292))
                            {   
                                line = ReadCleanLine(reader);
                                majorGridStepY = ParseDouble(line);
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
                    // Point values come as x, a code line and y; the middle line is read and
                    // thrown away.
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
                    // Three-dimensional points add another code line and then z.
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
            sdLayout layout = null;
            // The first view with a matching id wins; if it is not an sdLayout, the cast gives
            // null and nothing is applied.
            for (int index = 0; index < drawArea.GetViewList().Count; index++)
            {  
                if (drawArea.GetViewList()[index].CurrentId == currentId)
                { 
                    layout = drawArea.GetViewList()[index] as sdLayout;
                    break;
                }
            }
            if (layout != null)
            { 
                layout.MarginLeft = marginLeft;
                layout.MarginTop = marginTop;
                layout.MajorGridStepY = majorGridStepY;
                layout.MajorGridStepX = majorGridStepX;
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
                layout.Name = layoutName;
                layout.ClickCount = clickCount;
                layout.Orientation = orientation;
            }
        }
        /// <summary>
        /// Turns "\U+" followed by four hex digits into that single character; all other text is
        /// copied as it stands.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static string UnescapeUnicode(string a)
        {   
            string str = "";
            for (int index = 0; index < a.Length; index++)
            {   
                if (a[index] == '\\')
                {   
                    // The check on index + 2 keeps the look-ahead for 'U' and '+' inside the
                    // string.
                    if (index + 2 < a.Length && a[index + 1] == 'U' && a[index + 2] == '+')
                    {   
                        index += 3;
                        string str2 = "";
                        // Collects at most four characters and stops early at the next backslash,
                        // so a short code does not swallow a following escape.
                        while (index < a.Length && a[index] != '\\')
                        {
                            str2 += a[index];
                            // On the fourth digit the loop breaks before the increment, leaving
                            // the index on that digit so the outer loop steps past it.
                            if (str2.Length == 4)
                            {
                                break;
                            }
                            index++;
                        }
                        if (str2.Length == 4)
                        {   
                            // int.Parse throws a FormatException if any of the four characters is
                            // not a hex digit.
                            str += (char)int.Parse(str2, NumberStyles.HexNumber);
                        }
                        else
                        {
                            str = str + StringTable.GetString2(13126) + str2;
                            if (index < a.Length && a[index] == '\\')
                            {
                                // Steps back one place so that the outer loop's increment lands on
                                // the backslash and it is handled as the start of the next escape.
                                index--;
                            }
                        }
                    }
                    else
                    {
                        // A backslash not followed by "U+" is replaced by a fixed string and not
                        // copied itself.
                        str += StringTable.GetString2(9916);
                    }
                }
                else
                {
                    str += a[index];
                }
            }
            return str;
        }       
        /// <summary>
        /// Builds an arc from chord end points a and b and a bulge d; returns null when the points
        /// coincide, since the chord length is then zero and the radius formula would divide by it.
        /// Only the x and y of a and b shape the arc; the centre takes a.z.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  public ArcEntity CreateBulgeArc(Point3D a, Point3D b, sdMatrix c, double d)
        {   Line2D line = new Line2D(new Point2D(a.x, a.y), new Point2D(b.x, b.y));
            Point3D center = new Point3D();
            double startAngle = 0.0;
            double endAngle = 0.0;
            double num3 = 0.0;
            double num4 = a.Distance(b);
            if (num4 == 0.0)
            { 
                return null;
            }
            
            Point3D point4 = a.midPoint(b);
            // Sagitta, the height of the arc above the chord midpoint: bulge times half the chord.
            // Example: chord 2 and bulge 1 give sagitta 1, a half circle.
            double num5 = (d * num4) / 2.0;
            // Radius from half chord and sagitta, (half² + sagitta²) / (2 · sagitta). With chord 2
            // and bulge 1 this is (1 + 1) / 2 = 1. The result is negative when the bulge is
            // negative, so the value is passed through Abs when the arc is created. A bulge of
            // zero makes the sagitta zero and this divides by zero.
            startAngle = ((((num4 / 2.0) * (num4 / 2.0)) + (num5 * num5)) / (2.0 * num5));
            // Distance from the chord midpoint to the centre is radius minus sagitta; the chord is
            // rotated by 90 degrees and scaled to that length so its end lands on the centre.
            Line2D line2 = line.Rotate(90.0, startAngle - num5);
            // Moves the rotated line so that it starts from the chord midpoint and not from a.
            line2.Move(new Point2D(point4.x - a.x, point4.Y - a.Y));
            center = new Point3D(line2.End.x, line2.End.Y, a.z);
            Point3D point5 = a - center;
            Point3D point6 = b - center;
            endAngle = sdMath.FindAngle(point5);
            num3 = sdMath.FindAngle(point6);
            double num6 = 0.0;
            // A negative bulge runs the other way round, so the start and end angles are swapped
            // to keep the arc drawn in one direction.
            if (d < 0.0)
            {
                num6 = endAngle;
                endAngle = num3;
                num3 = num6;
            }
            ArcEntity arc = drawArea.CreateArc(center, endAngle, num3, System.Math.Abs(startAngle), c);
            // The exact end points are written back over the computed ones so rounding in the
            // angles cannot leave a gap at a or b. Slots 0 and 2 are the only vertices replaced.
            arc.VertexList[0] = a;
            arc.VertexList[2] = b;
            return arc;
        }   
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static Color GetColorByIndex(int a, sdDrawArea b)
        {
            return IndexedColorPalette.GetColor(a, b);
        }      
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static int GetColorIndex(Color a, sdDrawArea b)
        {
            return IndexedColorPalette.FindNearestIndex(a, b);
        }       
        /// <summary>
        /// Converts an RGB triple with components from 0 to 255 to hue in degrees in [0, 360), with
        /// saturation and value in [0, 1]. Black or any grey gives hue 0 and saturation 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal static void RgbToHsv(Offset3D a, ref double b, ref double c, ref double d)
        { 
            double num = a.CoordinateX / 255.0;
            double num2 = a.CoordinateY / 255.0;
            double num3 = a.CoordinateZ / 255.0;
            double num4 = System.Math.Min(System.Math.Min(num, num2), num3);
            double num5 = System.Math.Max(System.Math.Max(num, num2), num3);
            c = num5;
            double num6 = num5 - num4;
            if (num5 == 0.0 || num6 == 0.0)
            {
                d = 0.0;
                b = 0.0;
            }
            else
            {
                d = num6 / num5;
                if (num == num5)
                {
                    // Hue sector by whichever channel is largest, each 60 degrees wide. Example:
                    // pure green (0, 255, 0) gives 2 · 60 = 120.
                    b = (num2 - num3) / num6;
                }
                else if (num2 == num5)
                {
                    b = 2.0 + (num3 - num) / num6;
                }
                else
                {
                    b = 4.0 + (num - num2) / num6;
                }
            }
            b *= 60.0;
            // Red with more blue than green gives a negative sector; 360 is added to wrap it into
            // range.
            if (b < 0.0)
            {
                b += 360.0;
            }
       }       
        /// <summary>
        /// HSL conversion. Unlike RgbToHsv, the channels are not divided by 255, so it assumes
        /// input already in [0, 1].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  internal static void RgbToHsl(Offset3D a, ref double b, ref double c, ref double d)
        {   Offset3D gb = new Offset3D();
            double fb = System.Math.Max(a.CoordinateX, System.Math.Max(a.CoordinateY, a.CoordinateZ));
            double hb = System.Math.Min(a.CoordinateX, System.Math.Min(a.CoordinateY, a.CoordinateZ));
            c = (fb + hb) / 2.0;
            // Grey: lightness is set and saturation is zero, but hue is left exactly as the caller
            // passed it in.
            if (fb == hb)
            {
                d = 0.0;
                return;
            }
            // Saturation uses the lower formula for lightness up to 0.5 and the upper one above
            // it. Example: (1, 0, 0) gives lightness 0.5 and saturation 1 / 1 = 1.
            if (c <= 0.5)
            {
                d = (fb - hb) / (fb + hb);
            }
            else
            {
                d = (fb - hb) / (2.0 - fb - hb);
            }
            // Distance of each channel from the maximum, as a share of the range, used to place
            // the hue within its sector.
            gb.CoordinateX = (fb - a.CoordinateX) / (fb - hb);
            gb.CoordinateY = (fb - a.CoordinateY) / (fb - hb);
            gb.CoordinateZ = (fb - a.CoordinateZ) / (fb - hb);
            if (a.CoordinateX == fb)
            {
                b = gb.CoordinateZ - gb.CoordinateY;
            }
            else if (a.CoordinateY == fb)
            { 
                b = 2.0 + gb.CoordinateX - gb.CoordinateZ;
            }
            else if (a.CoordinateZ == fb)
            {
                b = 4.0 + gb.CoordinateY - gb.CoordinateX;
            }
            b *= 60.0;
            if (b < 0.0)
            {
                b += 360.0;
            }
        }
        /// <summary>
        /// Reads a code line with every space removed, so codes that are padded still match. It
        /// throws at the end of the stream instead of returning, which ends reading loops whose end
        /// marker is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCleanLine(StreamReader a)
        {
            if (a.EndOfStream)
            {
                throw new ArgumentException(StringTable.GetString2(13136));
            }
            string text = a.ReadLine();
            if (text == null)
            {
                return "";
            }
            int length = text.Length;
            // Lines longer than 90 characters are replaced by a fixed string rather than returned.
            if (length > 90)
            {
                return StringTable.GetString2(13178);
            }
            int num = length - 1;
            // Goes from the end backwards so that removing a character does not move the ones not
            // yet checked.
            for (int i = num; i >= 0; i--)
            {
                if (text[i] == ' ')
                {
                    text = text.Remove(i, 1);
                }
            }
            return text;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadRawLine(StreamReader a)
        {
            string text = a.ReadLine();
            if (text == null)
            {
                return "";
            }
            return text;
        }       
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]  public int ParseRecord(string a, StreamReader b, ColorApplier c)
        { return ReadIntVariable(a, b, c); }
    }
}
