/*
 * Holds a hatch pattern as a list of pattern lines and turns it into a dashed-line preview inside
 * a square frame. GenPatternLine shrinks the frame about its center until it spans five lengths of
 * the longest dash sequence. It then has BuildHatchLines lay parallel lines over that square for
 * each pattern line and cuts them into dashes through sdMath.GenerateSegmentsWithGaps. Finally it
 * scales the dashes back up and shifts them by the origin. The draw methods read the frame and
 * segment lists that GenPatternLine fills, so it must run before them; the pattern lines also feed
 * binary serialization, DXF export and base normalization.
 */
using norvoTia;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.CompilerServices;

namespace norvoTia.Hatch
{
    /// <summary>
    /// The converter lets property grids expand the pattern's public properties; the license
    /// provider pairs with the validation in the static constructor.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
    public class sdHatchPattern : IPolyhatch
    {
        /// <summary>
        /// Pattern line definitions shared by generation, drawing, export and serialization;
        /// ReleaseLines sets this to null.
        /// </summary>
        internal List<sdPatternLine> patternLines = null;
        internal bool isEnabled;
        /// <summary>
        /// Four corners of the preview square, filled by GenPatternLine and drawn as the outline.
        /// </summary>
        private Point3DList framePoints;
        /// <summary>
        /// Start points of the dash segments produced by GenPatternLine, paired by index with
        /// segmentEnds.
        /// </summary>
        private Point3DList segmentStarts;
        private Point3DList segmentEnds;
        /// <summary>
        /// Set on each GenPatternLine call; when true no segments are generated and DrawHatchPatern
        /// draws nothing.
        /// </summary>
        private bool isSimplePattern;
        internal string patternName;
        /// <summary>
        /// Read-only; the value comes from the constructor's string table entry or from
        /// DeserializeBody.
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return patternName;
            }
        }
        public List<sdPatternLine> HatchLines
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return patternLines;
            }
            // The setter stores the given list itself, so later changes made through that list
            // show up here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                patternLines = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public sdHatchPattern()
        {
            patternLines = new List<sdPatternLine>();
            framePoints = new Point3DList();
            segmentStarts = new Point3DList();
            segmentEnds = new Point3DList();
            // The default name is looked up in the resource string table by a numeric id.
            patternName = Resources.StringTable.GetString2(19916);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSimplePattern()
        {
            if (patternLines.Count == 1)
            {
                sdPatternLine line = patternLines[0];
                if (line.Angle != 45.0)
                    return false;
                if (line.BaseX == 0.0 && line.BaseY == 0.0 && line.OffsetX == 0.0 && line.OffsetY == 0.125)
                    return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GenPatternLine(Point3D origin, double sizeFrame, double scale)
        {
            // The flag is kept because DrawHatchPatern checks it later; a simple pattern returns
            // false here before any frame points are added.
            isSimplePattern = IsSimplePattern();
            if (isSimplePattern)
                return false;
            Point3D corner = new Point3D(sizeFrame, sizeFrame, 0.0);
            Point3D start = new Point3D(0.0, 0.0, 0.0);
            Point3D center = start.midPoint(corner);
            // Corners go in order (0,0), (0,s), (s,s), (s,0) in frame units, before the origin is
            // added further down.
            framePoints.Add(new Point3D(start.X, start.Y, 0.0));
            framePoints.Add(new Point3D(start.X, corner.Y, 0.0));
            framePoints.Add(new Point3D(corner.X, corner.Y, 0.0));
            framePoints.Add(new Point3D(corner.X, start.Y, 0.0));
            double maxDashLength = GetMaxDashLength();
            if (maxDashLength == 0.0)
                maxDashLength = 1.0;
            // repeatCount times dashLength gives back sizeFrame, so dashLength equals
            // maxDashLength and zoom is sizeFrame / (5 × maxDashLength). Example: sizeFrame 100
            // and a max dash sum of 2 give repeatCount 50, dashLength 2, patternSize 10 and zoom
            // 10.
            double repeatCount = sizeFrame / maxDashLength;
            double dashLength = sizeFrame / repeatCount;
            double repeats = 5.0;
            double patternSize = repeats * dashLength;
            double zoom = sizeFrame / patternSize;
            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();
            // Shrinking about the center maps the frame to a square of side patternSize. With zoom
            // 10 and center (50,50), start becomes (45,45) and corner becomes (55,55), so the
            // hatch lines are built in pattern units.
            matrix.Scale(1.0 / zoom, 1.0 / zoom, 1.0 / zoom, center);
            matrix.TransFormPts(ref start);
            matrix.TransFormPts(ref corner);
            Point3DList starts = new Point3DList();
            Point3DList ends = new Point3DList();
            for (int i = 0; i < patternLines.Count; i++)
            {
                Point3DList forwardLines = new Point3DList();
                Point3DList backwardLines = new Point3DList();
                sdPatternLine line = patternLines[i];
                BuildHatchLines(line.OffsetX, line.OffsetY, line.BaseX, line.BaseY, line.Angle, corner, start, forwardLines, backwardLines);
                // Each consecutive pair of points is one line running toward the right end; its
                // dashes are appended to the shared starts and ends lists.
                for (int j = 0; j < forwardLines.Count - 1; j += 2)
                {
                    Point3D[] segment = new Point3D[2];
                    segment[0] = forwardLines[j];
                    segment[1] = forwardLines[j + 1];
                    sdMath.GenerateSegmentsWithGaps(line.Dashs.ToArray(), segment, false, starts, ends);
                }
                // Backward pairs run from the same start points in the opposite direction, so the
                // dash sequence is laid in reverse order along them.
                double[] reversedDashes = new double[line.Dashs.Count];
                int index = 0;
                for (int d = line.Dashs.Count - 1; d >= 0; d--)
                    reversedDashes[index++] = line.Dashs[d];
                for (int k = 0; k < backwardLines.Count - 1; k += 2)
                {
                    Point3D[] backSegment = new Point3D[2];
                    backSegment[0] = backwardLines[k];
                    backSegment[1] = backwardLines[k + 1];
                    sdMath.GenerateSegmentsWithGaps(reversedDashes, backSegment, false, starts, ends);
                }
                forwardLines.Clear();
                backwardLines.Clear();
            }
            // Results are appended to the fields rather than replacing what they already hold.
            segmentStarts.AddRange(starts);
            segmentEnds.AddRange(ends);
            starts.Clear();
            ends.Clear();
            // Only the first four frame points get the origin added; the frame itself was never
            // scaled, while the segments are scaled back below.
            for (int l = 0; l < 4; l++)
                framePoints[l] += origin;
            matrix = new sdMatrix();
            matrix.SetIdentity();
            // This is the inverse of the earlier scale about the same center, returning the
            // segments from pattern units to frame size. The origin then shifts them to match the
            // frame.
            matrix.Scale(zoom, zoom, zoom, center);
            matrix.TransFormPts(segmentStarts, segmentStarts.Count);
            matrix.TransFormPts(segmentEnds, segmentEnds.Count);
            for (int m = 0; m < segmentStarts.Count; m++)
                segmentStarts[m] += origin;
            for (int n = 0; n < segmentEnds.Count; n++)
                segmentEnds[n] += origin;
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove()
        {
            // GenPatternLine, and DrawHatchPatern for a non-simple pattern, dereference these
            // lists, so both calls need them again after this.
            segmentStarts.Clear();
            segmentStarts = null;
            segmentEnds.Clear();
            segmentEnds = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetMaxDashLength()
        {
            double maxLength = 0.0;
            for (int i = 0; i < patternLines.Count; i++)
            {
                sdPatternLine line = patternLines[i];
                double length = 0.0;
                for (int j = 0; j < line.Dashs.Count; j++)
                    length += System.Math.Abs(line.Dashs[j]);
                if (maxLength < length)
                    maxLength = length;
            }
            return maxLength;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetMaxOffsetY()
        {
            double maxOffset = 0.0;
            for (int i = 0; i < patternLines.Count; i++)
            {
                sdPatternLine line = patternLines[i];
                if (maxOffset < line.OffsetY)
                    maxOffset = line.OffsetY;
            }
            return maxOffset;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOutline(IRenderer renderer)
        {
            renderer.Draw2DPolygon(framePoints);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawAllObject(IRenderer render)
        {
            render.Draw2DPolygon(framePoints);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawPattern(IRenderer render)
        {
            render.DrawHatchPattern(this);
            render.DrawLineLoop(framePoints);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawHatchPatern(IRenderer render)
        {
            if (isSimplePattern)
                return;
            render.DrawLines(segmentStarts, segmentEnds);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Serialize(BinaryWriter writer)
        {
            int version = 0;
            writer.Write((short)version);
            writer.Write(Name);
            writer.Write((short)patternLines.Count);
            for (int j = 0; j < patternLines.Count; j++)
            {
                sdPatternLine line = patternLines[j];
                line.Serialize(writer);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Deserialize(BinaryReader reader)
        {
            // Only version 0 is understood; any other value throws with a string table message.
            int version = reader.ReadInt16();
            switch (version)
            {
                case 0:
                    DeserializeBody(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeBody(BinaryReader reader)
        {
            patternName = reader.ReadString();
            int count = reader.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                sdPatternLine line = new sdPatternLine();
                line.Deserialize(reader);
                patternLines.Add(line);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildHatchLines(double offsetX, double offsetY, double baseX, double baseY, double angle, Point3D corner, Point3D start, Point3DList forwardLines, Point3DList backwardLines)
        {
            // The Y offset is the spacing between rows. Half the diagonal is used as row length so
            // rows rotated to any angle still cross the whole square. Example: a square of side 10
            // has a half diagonal of about 7.07, so a spacing of 0.125 gives 56 rows up and 56
            // rows down.
            double spacing = offsetY;
            double halfLength = corner.Distance(start);
            halfLength /= 2.0;
            Point3D center = start.midPoint(corner);
            double margin = 0.0;
            int lineCount = (int)System.Math.Abs(halfLength / spacing);
            double shift = 0.0;
            for (int i = 0; i < lineCount; i++)
            {
                // Each upward row starts shift further along X, and shift grows by offsetX per
                // row, which staggers the dash phase. Forward rows end at center.x + halfLength
                // and backward rows end at center.x - halfLength.
                double y = center.Y + i * spacing - margin;
                double x = center.x - margin + shift;
                forwardLines.Add(new Point3D(x, y, 0.0));
                forwardLines.Add(new Point3D(center.x + halfLength, y, 0.0));
                backwardLines.Add(new Point3D(x, y, 0.0));
                backwardLines.Add(new Point3D(center.x - halfLength, y, 0.0));
                shift += offsetX;
            }
            shift = 0.0;
            // The downward pass mirrors the upward one with negative steps; j = 0 repeats the
            // center row.
            for (int j = 0; j < lineCount; j++)
            {
                double y = center.Y + -j * spacing - margin;
                double x = center.x - margin + shift;
                forwardLines.Add(new Point3D(x, y, 0.0));
                forwardLines.Add(new Point3D(center.x + halfLength + margin, y, 0.0));
                backwardLines.Add(new Point3D(x, y, 0.0));
                backwardLines.Add(new Point3D(center.x - halfLength, y, 0.0));
                shift -= offsetX;
            }
            // Rotation by -angle about the square center tilts every row, and after that the base
            // offset shifts the whole family.
            RotatePoints(center, -angle, forwardLines);
            RotatePoints(center, -angle, backwardLines);
            for (int k = 0; k < forwardLines.Count; k++)
            {
                // Writes x and y in the list's backing array so each stored point is moved.
                forwardLines._array[k].x = forwardLines._array[k].x + baseX;
                forwardLines._array[k].y = forwardLines._array[k].y + baseY;
            }
            for (int l = 0; l < backwardLines.Count; l++)
            {
                backwardLines._array[l].x = backwardLines._array[l].x + baseX;
                backwardLines._array[l].y = backwardLines._array[l].y + baseY;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RotatePoints(Point3D center, double angle, Point3DList points)
        {
            // The rotation axis runs from center at z 0 to z 10, parallel to Z through the center,
            // so points turn within the XY plane.
            sdMatrix matrix = new sdMatrix();
            matrix.SetIdentity();
            Point3D axisStart = new Point3D(center.X, center.Y, 0.0);
            Point3D axisEnd = new Point3D(center.X, center.Y, 10.0);
            matrix.Rotate(axisStart, axisEnd, angle);
            matrix.TransFormPts(points, points.Count);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NormalizePatternLines(double scale, double angle)
        {
            if (patternLines.Count == 0)
                return;
            Point3D minBase = new Point3D(0.0, 0.0, 0.0);
            sdPatternLine first = patternLines[0];
            minBase.x = first.BaseX;
            minBase.y = first.BaseY;
            for (int i = 1; i < patternLines.Count; i++)
            {
                sdPatternLine line = patternLines[i];
                if (line.BaseX <= minBase.x && line.BaseY <= minBase.y)
                {
                    minBase.x = line.BaseX;
                    minBase.y = line.BaseY;
                }
            }
            for (int j = 0; j < patternLines.Count; j++)
            {
                sdPatternLine line = patternLines[j];
                line.BaseX -= minBase.x;
                line.BaseY -= minBase.y;
            }
            for (int k = 0; k < patternLines.Count; k++)
            {
                sdPatternLine line = patternLines[k];
                line.ScaleAndRotate(scale, angle);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExportLines(StreamWriter streamWriter, Export.DxfWriter dxfWriter, sdPolyhatch polyhatch, double scale)
        {
            // In DXF, group code 78 carries the number of pattern definition lines, followed by
            // each line's own output.
            dxfWriter.WriteIntValue(78, patternLines.Count);
            for (int i = 0; i < patternLines.Count; i++)
            {
                sdPatternLine line = patternLines[i];
                line.WriteHatchCommands(streamWriter, dxfWriter, polyhatch, scale);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReleaseLines()
        {
            for (int i = 0; i < patternLines.Count; i++)
            {
                sdPatternLine line = patternLines[i];
                line.ClearDashes();
            }
            patternLines.Clear();
            patternLines = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdHatchPattern()
        {
            LicenseManager.Validate(typeof(sdHatchPattern));
        }
    }
}
