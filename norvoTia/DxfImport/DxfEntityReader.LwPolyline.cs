/*
 * Reads one lightweight polyline entity from a text stream of paired tag and value lines and
 * builds an sdLwPolyline from it. The scan loop collects layer, visibility, line type, weight,
 * label, widths, bulges, color, elevation and extrusion into locals, keeping vertices and their
 * per-segment sections in buffers. After the terminating tag, the entity is created through
 * drawArea and the collected values are copied onto it. Finally its points are mapped out of the
 * object coordinate system given by the extrusion, and the entity is regenerated.
 */
using System.IO;
using System.Collections.Generic;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using DxfEntityStore;
namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Returns null for an entity marked invisible; in every case the stream has already been
        /// read past the entity's closing "0" tag line.
        /// </summary>
        public sdLwPolyline ReadLwPolyline(StreamReader strmReader)
        {
            string str = "";
            string layerStr = "";

            // Default extrusion is +Z, used when no 210/220/230 tags appear.
            Point3D extrusion =
                new Point3D(0.0, 0.0, 1.0);
            Point3D scanVertex = new Point3D(0.0, 0.0, 0.0);
            int closeFlag = 0;
            // 256 is kept as the color index when no 70 tag is present.
            int colorIndex = 256;
            double elevation = 0;
            string Label = "";
            string LineTypeStr = "<ByLayer>";
            Point3DList scanList = new Point3DList();
            LineWeightEnum localLineWeight = LineWeightEnum.ByLayer;
            double StartWidth = 0;
            double EndWidth = 0;
            double Bulge = 0;
            double baseWidth = 0;
            List<LineSection> lineSectionList = new List<LineSection>();
            LineSection curLineSection = null;
            double Scale = 1;
            ColorApplier colorApplier = new ColorApplier();
            int pendingIndex = 0;
            // Filled from the LTYPE tag's value and used at the end to look up the viewport.
            int layoutNumber = 0;
            bool visible = true;
            // Each branch reads its value line and then clears str, so a value that happens to be
            // "0" is not taken as the end marker; the loop stops on a "0" tag line that no branch
            // clears.
            do
            {
                str = ReadCleanLine(strmReader);

                if (str == "LAYER")
                {
                    str = ReadRawLine(strmReader);
                    layerStr = str;
                    str = "";
                }
                else if (str == "VISIBLE")
                {
                    str = ReadRawLine(strmReader);
                    int visibleVal = ParseInt(str);
                    // Only the value 1 hides the entity; any other value leaves it visible.
                    if (visibleVal == 1)
                        visible = false;
                    str = "";
                }
                else if (str == "LTYPE")
                {
                    str = ReadRawLine(strmReader);
                    layoutNumber = ParseInt(str);
                    str = "";
                }
                else if (str == "LBL")
                {
                    str = ReadCleanLine(strmReader);
                    Label = str;
                    str = "";
                }
                else if (str == "LTYPE STR")
                {
                    str = ReadRawLine(strmReader);
                    LineTypeStr = str;
                    str = "";
                }
                else if (str == "LW")
                {
                    str = ReadRawLine(strmReader);
                    localLineWeight = (LineWeightEnum)ParseInt(str);
                    str = "";
                }
                else if (str == "PLOTSTYLENAME")
                {
                    // The value is read and dropped; str still holds the tag, so the loop goes on.
                    ReadCleanLine(strmReader);
                }
                else if (str == "90")
                {
                    str = ReadCleanLine(strmReader);
                    closeFlag = ParseInt(str);
                    str = "";
                }
                else if (str == "43")//const with
                {
                    // Each later 10 tag copies baseWidth into its new section, so this width
                    // applies only to vertices that follow it. Example: 43 = 0.5 then 10 gives a
                    // section (0.5, 0.5, 0).
                    str = ReadCleanLine(strmReader);
                    baseWidth = ParseDouble(str);
                    str = "";
                }
                else if (str == "45")//elevation HT
                {
                    str = ReadCleanLine(strmReader);
                    elevation = ParseDouble(str);
                    str = "";
                }
                else if (str == "48")
                {
                    str = ReadCleanLine(strmReader);
                    // Value is parsed and discarded.
                    ParseDouble(str);
                    str = "";
                }
                else if (str == "LTS")
                {
                    str = ReadRawLine(strmReader);
                    Scale = ParseDouble(str);
                    str = "";
                }
                else if (str == "10")//x
                {
                    // A new section is opened per vertex; the 40, 41 and 42 tags that follow
                    // change this section.
                    curLineSection = new norvoTia.Utility.LineSection(baseWidth, baseWidth, 0);
                    lineSectionList.Add(curLineSection);

                    str = ReadCleanLine(strmReader);
                    scanVertex.X = ParseDouble(str);
                    str = "";
                }
                else if (str == "20")
                {
                    str = ReadCleanLine(strmReader);
                    scanVertex.Y = ParseDouble(str);
                    // Z is zeroed here; the real height comes from the elevation when vertices are
                    // moved to the entity. A copy is added because scanVertex is reused for every
                    // vertex.
                    scanVertex.Z = 0;
                    scanList.Add(new Point3D(scanVertex));
                    str = "";
                }
                else if (str == "40")//Start Width
                {
                    str = ReadCleanLine(strmReader);
                    StartWidth = ParseDouble(str);
                    // Overrides only the start width of the section opened by the latest 10 tag.
                    curLineSection.StartWidth = StartWidth;
                    str = "";
                }
                else if (str == "41")//End Width
                {
                    str = ReadCleanLine(strmReader);
                    EndWidth = ParseDouble(str);
                    curLineSection.EndWidth = EndWidth;
                    str = "";
                }
                else if (str == "42")//Bulge
                {
                    str = ReadCleanLine(strmReader);
                    Bulge = ParseDouble(str);
                    curLineSection.Bulge = Bulge;
                    str = "";
                }
                else if (str == "210")
                {
                    str = ReadCleanLine(strmReader);
                    extrusion.X = ParseDouble(str);
                    str = "";
                }
                else if (str == "220")
                {
                    str = ReadCleanLine(strmReader);
                    extrusion.Y = ParseDouble(str);
                    str = "";
                }
                else if (str == "230")
                {
                    str = ReadCleanLine(strmReader);
                    extrusion.Z = ParseDouble(str);
                    str = "";
                }
                else if (str == "70")
                {
                    str = ReadCleanLine(strmReader);
                    colorIndex = ParseInt(str);
                    str = "";
                }
                else if (str == "39")
                {
                    str = ReadCleanLine(strmReader);
                    pendingIndex = ParseInt(str);
                    str = "";
                }
                else if (ReadIntVariable(str, strmReader, colorApplier) == 1)
                {
                    str = "";
                }
            }
            while (str != "0");

            // A hidden entity yields null without anything being created in drawArea.
            if (visible == false)
                return null;

            // Strips the 128 bit, then treats the entity as closed only when exactly 1 remains.
            // Example: 129 gives 1, closed; 128 gives 0 and 3 stays 3, both open.
            int flags = closeFlag;
            int bits = flags / 128;
            if (bits >= 1)
            {
                flags = flags - 128;
            }

            bits = flags;
            if (bits == 1)
            {
                closeFlag = 1;
            }

            // These active settings are assigned before CreateLwPolyline is called.
            drawArea.ActiveLineWeight = localLineWeight;
            drawArea.ActiveLayerStr = layerStr;
            drawArea.ActiveLineTypeStr = LineTypeStr;
            sdLwPolyline lwPolyline = drawArea.CreateLwPolyline();
            lwPolyline.pendingIndex = pendingIndex;
            lwPolyline.viewport = FindLayoutByNumber(layoutNumber);
            lwPolyline.Label = Label;
            lwPolyline.lineTypeScaleValue = Scale;

            if (closeFlag == 1)
            {
                lwPolyline.Closed = true;
            }
            else
            {
                lwPolyline.Closed = false;
            }

            // The index from tag 70 is set first; colorApplier runs after it, so any color it
            // applies is the one left on the entity.
            SetEntityColor(lwPolyline, colorIndex);

            colorApplier.ApplyLineColor(lwPolyline);

            sdMatrix transMatrix = new sdMatrix();

            // transMatrix is filled from the extrusion vector read in tags 210 to 230.
            sdMath.GetOcsMatrix(extrusion, transMatrix);

            for (int i = 0; i < scanList.Count; i++)
            {
                // Every buffered vertex gets the tag 45 elevation as its Z.
                lwPolyline.VertexList.Add(new Point3D(scanList[i].x, scanList[i].y, elevation));
            }

            for (int i = 0; i < lineSectionList.Count; i++)
            {
                // Sections are added in scan order, so the i-th section matches the i-th 10 tag.
                lwPolyline.AddLineSection(lineSectionList[i]);
            }

            // Both the four ocsPoints and the vertex array are mapped by the same matrix before
            // Regen, so regeneration sees the final coordinates.
            transMatrix.TransFormPts(lwPolyline.ocsPoints, 4);
            transMatrix.TransFormPts(lwPolyline.VertexList._array);
            lwPolyline.Regen();

            return lwPolyline;
        }
    }
}
