/*
 * Reads the value records of one line, multiline, ray or construction line from a text stream and
 * turns them into a drawing object. Each reader starts at the stream's current position and loops:
 * it reads a code line, and a recognized code consumes one or more value lines into locals; lines
 * no branch matches go to ParseRecord with a ColorApplier. The loop ends only on the terminator
 * string from the string table. The reader then either returns null for a hidden entity or sets
 * drawArea's active weight, layer, line type and scale, creates the object, and fills in viewport,
 * color and label. The multiline reader also records the first multiline seen for each style name
 * in MlinesByStyleName.
 */
using System;

namespace DxfImport
{
    partial class DxfEntityReader
    {
        #region Read Line

        /// <summary>
        /// Reads a line.
        /// </summary>
        /// <param name="inputFile">The input file.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdLine ReadLine(System.IO.StreamReader inputFile)
        {
            // Each pass reads one code line; a branch that uses it clears strTest, so the
            // terminator check after the chain only sees a line no branch took.
            string strTest;

            // Keeps 256 unless the color branch reads a value; SetEntityColor receives whichever
            // value is held at the end.
            int clrindex = 256;

            // P[0] receives the start point and P[1] the end point; both begin at the origin, so a
            // point whose marker never appears stays (0, 0, 0).
            norvoTia.sdGeometry.Point3D[] P = new norvoTia.sdGeometry.Point3D[2];

            P[0] = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            P[1] = new norvoTia.sdGeometry.Point3D(0, 0, 0);

            string strLayer = "";
            string strLabel = "";

            // Default line type taken from the string table; the line type branch replaces it with
            // the raw value line.
            string strLinetype = Resources.StringTable.GetString2(10662);

            // These flags let only the first occurrence of each point marker fill its point.
            bool bPointP01 = false;
            bool bPointP02 = false;

            // Stays ByLayer unless the weight branch casts a read integer into it.
            norvoTia.Constants.LineWeightEnum weight = norvoTia.Constants.LineWeightEnum.ByLayer;


            double scale = 1;

            // Gathers whatever ParseRecord pulls from unmatched lines; it is applied to the new
            // object after SetEntityColor.
            DxfEntityStore.ColorApplier xdata = new DxfEntityStore.ColorApplier();

            int ent_type = 0;

            // Read from the branch whose existing comment mentions "70"; it is later handed to
            // FindLayoutByNumber to pick the viewport.
            int layoutNumber = 0;

            // Once set to false by the invisible flag nothing sets it back, so a single hiding
            // record discards the whole entity.
            bool isValidEntity = true;

            // No end-of-stream test is made here; the only exit is the break on the terminator
            // string.
            while (true)
            {
                strTest = ReadCleanLine(inputFile);

                if (strTest == Resources.StringTable.GetString2(10996))
                {
                    // The label is read with ReadCleanLine, as are thickness, color and flags,
                    // while the other values use ReadRawLine.
                    strTest = ReadCleanLine(inputFile);  //get the label

                    strLabel = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(12174))
                {
                    strTest = ReadRawLine(inputFile);   //get the invisible flag

                    // Only an exact value of 1 hides the entity; 0 or any other number leaves it
                    // valid.
                    int value = ParseInt(strTest);

                    if (value == 1)
                    {
                        isValidEntity = false;
                    }

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11026))
                {
                    strTest = ReadRawLine(inputFile);  //use "70" for the flags

                    layoutNumber = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11014))
                {
                    strTest = ReadRawLine(inputFile);

                    strLayer = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11416))
                {
                    strTest = ReadRawLine(inputFile);

                    scale = ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11896))              //for P1x (start point x)
                {
                    // When the flag is already set nothing is read here, so the value lines after
                    // a repeated marker are met as code lines on later passes.
                    if (bPointP01 == false)
                    {
                        // Assumes the fixed order x value, y marker, y value, z marker, z value;
                        // the marker lines are read and dropped unchecked. Example: "1.5", marker,
                        // "2", marker, "0" gives P[0] = (1.5, 2, 0).
                        strTest = ReadRawLine(inputFile);

                        P[0].x = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for start point y

                        strTest = ReadRawLine(inputFile);

                        P[0].y = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for start point z

                        strTest = ReadRawLine(inputFile);

                        P[0].z = ParseDouble(strTest);

                        strTest = "";

                        bPointP01 = true;
                    }

                }
                else if (strTest == Resources.StringTable.GetString2(11912))             //for P2x (end point x)
                {
                    if (bPointP02 == false)
                    {
                        // Same six-line layout as the start point, written into P[1].
                        strTest = ReadRawLine(inputFile);

                        P[1].x = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for end point y

                        strTest = ReadRawLine(inputFile);

                        P[1].y = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for end point z

                        strTest = ReadRawLine(inputFile);

                        P[1].z = ParseDouble(strTest);

                        strTest = "";

                        bPointP02 = true;
                    }

                }
                else if (strTest == Resources.StringTable.GetString2(12276))               //for thickness (skip..not used)
                {
                    // The thickness value is parsed and discarded; reading it keeps the stream
                    // aligned on the next code line.
                    strTest = ReadCleanLine(inputFile);

                    ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11242))               //for color number
                {
                    strTest = ReadCleanLine(inputFile);

                    // Any integer is accepted here; its meaning is decided in SetEntityColor.
                    clrindex = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11002))               //for line type
                {
                    strTest = ReadRawLine(inputFile);

                    strLinetype = strTest;

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(12236))               //for flags
                {
                    strTest = ReadCleanLine(inputFile);

                    // Stored in pendingIndex on the created line.
                    ent_type = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11250))
                {
                    strTest = ReadRawLine(inputFile);

                    // The cast does no range check, so any parsed integer becomes a LineWeightEnum
                    // value.
                    weight = (norvoTia.Constants.LineWeightEnum)ParseInt(strTest);

                    strTest = "";
                }
                else if (ParseRecord(strTest, inputFile, xdata) == 1)
                {
                    strTest = "";
                }

                // Only a line left uncleared by every branch reaches this test, which is the sole
                // way out of the loop.
                if (strTest == Resources.StringTable.GetString2(3172))                    //EOF of Segment
                {
                    break;
                }
            }

            // Returning here leaves drawArea's active properties untouched; callers must handle a
            // null result.
            if (!isValidEntity)
            {
                return null;
            }

            norvoTia.Objects.sdLine ln = null;

            // These are set on the shared drawArea before CreateLine so that they are in place
            // while it runs; they stay set after this method returns.
            drawArea.ActiveLineWeight = weight;
            drawArea.ActiveLayerStr = strLayer;
            drawArea.ActiveLineTypeStr = strLinetype;
            drawArea.ActiveLineTypeScale = scale;

            // Start and end come straight from P, so an entity with no point records yields a line
            // from origin to origin.
            ln = drawArea.CreateLine(P[0], P[1]);

            ln.pendingIndex = ent_type;

            // layoutNumber stays 0 when no layout record is read.
            ln.viewport = FindLayoutByNumber(layoutNumber);

            // The index color is applied first and the xdata color second, so any change
            // ApplyLineColor makes takes effect after the index color.
            SetEntityColor(ln, clrindex);

            xdata.ApplyLineColor(ln);

            ln.Label = strLabel;

            return ln;
        }

        #endregion

        #region Read MultiLine

        /// <summary>
        /// Reads a multiline.
        /// </summary>
        /// <param name="inputFile">The input file.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdMline ReadMline(System.IO.StreamReader inputFile)
        {
            // Follows the same loop and terminator rule as ReadLine, but gathers a vertex list, a
            // style name and a closed flag, and skips many records by reading and dropping their
            // value lines.
            string strTest;

            // Keeps 256 unless the color branch read through ReadCleanLine sets it.
            int clrindex = 256;

            // Only P[0] is used here, as a scratch point filled by each point record; P[1] is
            // never filled.
            norvoTia.sdGeometry.Point3D[] P = new norvoTia.sdGeometry.Point3D[2];

            P[0] = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            P[1] = new norvoTia.sdGeometry.Point3D(0, 0, 0);

            string strLayer = "";
            string strLabel = "";

            string strLinetype = Resources.StringTable.GetString2(10662);

            norvoTia.Constants.LineWeightEnum weight = norvoTia.Constants.LineWeightEnum.ByLayer;


            double scale = 1;

            DxfEntityStore.ColorApplier xdata = new DxfEntityStore.ColorApplier();

            int ent_type = 0;

            int layoutNumber = 0;

            // Keeps its initial value when no style record appears; that value is then used for
            // the style lookup and as the MlinesByStyleName key.
            string styleName = "";

            double scale_mline = 1;

            // The flags of group 71; 2 marks a closed multiline.
            int mlineFlags = 0;

            // Vertices are appended in the order their records appear and added to the multiline
            // after the loop.
            var Mline_points_list = new norvoTia.sdGeometry.Point3DList();

            // flag to show if valid entity
            bool isValidEntity = true;

            while (true)
            {
                strTest = ReadCleanLine(inputFile);

                if (strTest == Resources.StringTable.GetString2(10996))
                {
                    strTest = ReadCleanLine(inputFile);  //get the label

                    strLabel = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(12174))
                {
                    strTest = ReadRawLine(inputFile);   //get the invisible flag

                    int value = ParseInt(strTest);

                    if (value == 1)
                    {
                        isValidEntity = false;
                    }

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11026))
                {
                    strTest = ReadRawLine(inputFile);  //use "70" for the flags

                    layoutNumber = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(10370))
                {
                    // One value line is read and dropped so the next pass starts on a code line.
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(10978))             //for mline style
                {
                    strTest = ReadRawLine(inputFile);

                    styleName = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11036))
                {
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11260))
                {
                    strTest = ReadRawLine(inputFile);

                    // The parsed result goes only into scale_mline.
                    double.TryParse(strTest, out scale_mline);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(10414))                //for mline justification
                {
                    // The justification value is consumed and dropped.
                    strTest = ReadRawLine(inputFile);

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11284))
                {
                    strTest = ReadRawLine(inputFile);

                    mlineFlags = ParseInt(strTest);

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11336))               //get the (normal axis) direction vector x-coordinate
                {
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11344))               //get the (normal axis) direction vector y-coordinate
                {
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11896))              //for mline points x
                {
                    // Fills P[0] with the same six-line x, marker, y, marker, z layout, but does
                    // not append it to the vertex list.
                    strTest = ReadRawLine(inputFile);

                    P[0].x = ParseDouble(strTest);

                    strTest = ReadRawLine(inputFile);        //for start point y

                    strTest = ReadRawLine(inputFile);

                    P[0].y = ParseDouble(strTest);

                    strTest = ReadRawLine(inputFile);        //for start point z

                    strTest = ReadRawLine(inputFile);

                    P[0].z = ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(12182))              //for last mline point
                {
                    // Reads three coordinate values and discards them; this record adds no vertex.
                    strTest = ReadRawLine(inputFile);

                    ParseDouble(strTest);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    ParseDouble(strTest);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    ParseDouble(strTest);

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11912))             //for mline points y 
                {
                    // Fills P[0] with the six-line layout and then appends P[0] to
                    // Mline_points_list, once per occurrence of this marker.
                    strTest = ReadRawLine(inputFile);

                    P[0].x = ParseDouble(strTest);

                    strTest = ReadRawLine(inputFile);        //for point y

                    strTest = ReadRawLine(inputFile);

                    P[0].y = ParseDouble(strTest);

                    strTest = ReadRawLine(inputFile);        //for point z

                    strTest = ReadRawLine(inputFile);

                    P[0].z = ParseDouble(strTest);

                    Mline_points_list.Add(P[0]);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11928))              //for mline output invisible
                {
                    // Consumes exactly five lines after the code and drops them.
                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11944))              //for mline segments
                {
                    // Also consumes exactly five lines; a record laid out differently would leave
                    // the stream off by some lines.
                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11360))              //for this is a 102 string
                {
                    // These single-line branches each drop one value line, so those codes never
                    // reach ParseRecord.
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11268))              //for color number
                {
                    // This color code's value is dropped; clrindex is set only by the branch
                    // further down.
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11368))              //for 360 string
                {
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11292))              //for 1001 string
                {
                    strTest = ReadRawLine(inputFile);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11014))
                {
                    strTest = ReadRawLine(inputFile);

                    strLayer = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11416))
                {
                    strTest = ReadRawLine(inputFile);

                    scale = ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(12276))               //for thickness (skip..not used)
                {
                    // Parsed and thrown away, as in ReadLine.
                    strTest = ReadCleanLine(inputFile);

                    ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11242))               //for color number
                {
                    strTest = ReadCleanLine(inputFile);

                    clrindex = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11002))               //for line type
                {
                    strTest = ReadRawLine(inputFile);

                    strLinetype = strTest;

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(12236))               //for flags
                {
                    strTest = ReadCleanLine(inputFile);

                    ent_type = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11250))
                {
                    strTest = ReadRawLine(inputFile);

                    // Cast with no range check, as in ReadLine.
                    weight = (norvoTia.Constants.LineWeightEnum)ParseInt(strTest);

                    strTest = "";
                }
                else if (ParseRecord(strTest, inputFile, xdata) == 1)
                {
                    strTest = "";
                }

                // Same single exit as ReadLine: only an uncleared terminator line ends the loop.
                if (strTest == Resources.StringTable.GetString2(3172))                    //EOF of Segment
                {
                    break;
                }
            }

            // don't draw invisible segments
            if (!isValidEntity)
            {
                return null;
            }
            norvoTia.Objects.sdMline ln = null;

            // Active properties are set on drawArea before CreateMline, just as in ReadLine.
            drawArea.ActiveLineWeight = weight;
            drawArea.ActiveLayerStr = strLayer;
            drawArea.ActiveLineTypeStr = strLinetype;
            drawArea.ActiveLineTypeScale = scale;

            // Created with no points; vertices are added from the list afterwards.
            ln = drawArea.CreateMline();

            ln.pendingIndex = ent_type;

            ln.viewport = FindLayoutByNumber(layoutNumber);

            ln.Closed = (mlineFlags & 2) != 0;

            // The style is looked up by the name read from the file; the result of Find is
            // assigned without a check.
            ln.Style = this.drawArea.MlineStyles.Find(styleName);

            // Adds vertices in file order; an empty list leaves the multiline with no vertices.
            for (int index = 0; index < Mline_points_list.Count; index++)
            {
                ln.AddVertex(Mline_points_list[index]);
            }

            // Index color first, then the xdata color, in the same order as ReadLine.
            SetEntityColor(ln, clrindex);

            xdata.ApplyLineColor(ln);

            ln.Label = strLabel;

            // Only the first multiline per style name is stored; later ones with the same name are
            // not added and the stored entry is kept.
            if (!MlinesByStyleName.Contains(styleName))
            {
                MlinesByStyleName.Add(styleName, ln);
            }

            return ln;
        }

        #endregion

        #region read ray

        /// <summary>
        /// Reads a ray.
        /// </summary>
        /// <param name="inputFile">The input file.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.RayObject ReadRay(System.IO.StreamReader inputFile)
        {
            // Same loop as ReadLine, except that there is no flags branch, no pendingIndex is set,
            // and the value under the "70" comment is read into ent_type and used as the layout
            // number.
            string strTest;

            int clrindex = 256;

            norvoTia.sdGeometry.Point3D[] P = new norvoTia.sdGeometry.Point3D[2];

            P[0] = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            P[1] = new norvoTia.sdGeometry.Point3D(0, 0, 0);

            string strLayer = "";
            string strLabel = "";

            string strLinetype = Resources.StringTable.GetString2(10662);

            // As in ReadLine, only the first occurrence of each point marker is read.
            bool bPointP01 = false;
            bool bPointP02 = false;

            norvoTia.Constants.LineWeightEnum weight = norvoTia.Constants.LineWeightEnum.ByLayer;


            double scale = 1;

            DxfEntityStore.ColorApplier xdata = new DxfEntityStore.ColorApplier();

            int ent_type = 0;

            // flag to show if valid entity
            bool isValidEntity = true;

            while (true)
            {
                strTest = ReadCleanLine(inputFile);

                if (strTest == Resources.StringTable.GetString2(10996))
                {
                    strTest = ReadCleanLine(inputFile);  //get the label

                    strLabel = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(12174))
                {
                    strTest = ReadRawLine(inputFile);   //get the invisible flag

                    int value = ParseInt(strTest);

                    if (value == 1)
                    {
                        isValidEntity = false;
                    }

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11026))
                {
                    strTest = ReadRawLine(inputFile);  //use "70" for the flags

                    // This value goes into ent_type, which is later passed to FindLayoutByNumber.
                    ent_type = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11014))
                {
                    strTest = ReadRawLine(inputFile);

                    strLayer = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11416))
                {
                    strTest = ReadRawLine(inputFile);

                    scale = ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11896))              //for P1x (start point x)
                {
                    if (bPointP01 == false)
                    {
                        // Six-line layout as in ReadLine: x value, y marker, y value, z marker, z
                        // value.
                        strTest = ReadRawLine(inputFile);

                        P[0].x = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for start point y

                        strTest = ReadRawLine(inputFile);

                        P[0].y = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for start point z

                        strTest = ReadRawLine(inputFile);

                        P[0].z = ParseDouble(strTest);

                        strTest = "";

                        bPointP01 = true;
                    }
                }
                else if (strTest == Resources.StringTable.GetString2(11912))             //for P2x (end point x)
                {
                    if (bPointP02 == false)
                    {
                        // The second point's values go into P[1], which is added to P[0] before
                        // the ray is created.
                        strTest = ReadRawLine(inputFile);

                        P[1].x = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for end point y

                        strTest = ReadRawLine(inputFile);

                        P[1].y = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for end point z

                        strTest = ReadRawLine(inputFile);

                        P[1].z = ParseDouble(strTest);

                        strTest = "";

                        bPointP02 = true;
                    }

                }
                else if (strTest == Resources.StringTable.GetString2(12276))               //for thickness (skip..not used)
                {
                    strTest = ReadCleanLine(inputFile);

                    // Thickness is read and discarded.
                    ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11242))               //for color number
                {
                    strTest = ReadCleanLine(inputFile);

                    clrindex = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11002))               //for line type
                {
                    strTest = ReadRawLine(inputFile);

                    strLinetype = strTest;

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(11250))
                {
                    strTest = ReadRawLine(inputFile);

                    weight = (norvoTia.Constants.LineWeightEnum)ParseInt(strTest);

                    strTest = "";
                }
                else if (ParseRecord(strTest, inputFile, xdata) == 1)
                {
                    strTest = "";
                }

                // The loop ends only when an uncleared line equals the terminator string.
                if (strTest == Resources.StringTable.GetString2(3172))                    //EOF of Segment
                {
                    break;
                }
            }

            // don't draw invisible segments
            if (!isValidEntity)
            {
                return null;
            }

            norvoTia.Objects.RayObject ln = null;

            // Set on drawArea before CreateRay, in the same order as the other readers.
            drawArea.ActiveLineWeight = weight;
            drawArea.ActiveLayerStr = strLayer;
            drawArea.ActiveLineTypeStr = strLinetype;
            drawArea.ActiveLineTypeScale = scale;

            // The second argument is the sum of the two points read. Example: P[0] = (1, 2, 0) and
            // P[1] = (1, 0, 0) give u = (2, 2, 0).
            norvoTia.sdGeometry.Point3D u = P[1] + P[0];

            ln = drawArea.CreateRay(P[0], u);

            // ent_type holds the value from the "70" branch, or 0 if that record was absent.
            ln.viewport = FindLayoutByNumber(ent_type);

            // The index color comes first and the xdata color second.
            SetEntityColor(ln, clrindex);

            xdata.ApplyLineColor(ln);

            ln.Label = strLabel;

            return ln;
        }

        #endregion


        #region read construction lines

        /// <summary>
        /// Reads a contruction line.
        /// </summary>
        /// <param name="inputFile">The input file.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public norvoTia.Objects.sdConstructionLine ReadConstructionLine(System.IO.StreamReader inputFile)
        {
            // Same loop as ReadLine, including the flags branch and a separate layoutNumber; after
            // the loop it builds the construction line from the first point and the sum of both
            // points.
            string strTest;

            int clrindex = 256;

            norvoTia.sdGeometry.Point3D[] P = new norvoTia.sdGeometry.Point3D[2];

            P[0] = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            P[1] = new norvoTia.sdGeometry.Point3D(0, 0, 0);

            string strLayer = "";
            string strLabel = "";

            string strLinetype = Resources.StringTable.GetString2(10662);

            // Only the first occurrence of each point marker is used.
            bool bPointP01 = false;
            bool bPointP02 = false;

            norvoTia.Constants.LineWeightEnum weight = norvoTia.Constants.LineWeightEnum.ByLayer;


            double scale = 1;

            DxfEntityStore.ColorApplier xdata = new DxfEntityStore.ColorApplier();

            int layoutNumber = 0;

            int ent_type = 0;

            // flag to show if valid entity
            bool isValidEntity = true;

            while (true)
            {
                strTest = ReadCleanLine(inputFile);

                if (strTest == Resources.StringTable.GetString2(10996))
                {
                    strTest = ReadCleanLine(inputFile);  //get the label

                    strLabel = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(12174))
                {
                    strTest = ReadRawLine(inputFile);   //get the invisible flag

                    // Only a value of 1 marks the entity hidden.
                    int value = ParseInt(strTest);

                    if (value == 1)
                    {
                        isValidEntity = false;
                    }

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11026))
                {
                    strTest = ReadRawLine(inputFile);  //use "70" for the flags

                    // Held separately from ent_type, unlike in ReadRay.
                    layoutNumber = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11014))
                {
                    strTest = ReadRawLine(inputFile);

                    strLayer = strTest;

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11416))
                {
                    strTest = ReadRawLine(inputFile);

                    scale = ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11896))              //for P1x (start point x)
                {
                    if (bPointP01 == false)
                    {
                        // The first point is read with the fixed six-line layout into P[0].
                        strTest = ReadRawLine(inputFile);

                        P[0].x = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for start point y

                        strTest = ReadRawLine(inputFile);

                        P[0].y = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for start point z

                        strTest = ReadRawLine(inputFile);

                        P[0].z = ParseDouble(strTest);

                        strTest = "";

                        bPointP01 = true;
                    }

                }
                else if (strTest == Resources.StringTable.GetString2(11912))             //for P2x (end point x)
                {
                    if (bPointP02 == false)
                    {
                        // The second point is read into P[1] the same way.
                        strTest = ReadRawLine(inputFile);

                        P[1].x = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for end point y

                        strTest = ReadRawLine(inputFile);

                        P[1].y = ParseDouble(strTest);

                        strTest = ReadRawLine(inputFile);        //for end point z

                        strTest = ReadRawLine(inputFile);

                        P[1].z = ParseDouble(strTest);

                        strTest = "";

                        bPointP02 = true;
                    }

                }
                else if (strTest == Resources.StringTable.GetString2(12276))               //for thickness (skip..not used)
                {
                    strTest = ReadCleanLine(inputFile);

                    // Thickness is read and dropped.
                    ParseDouble(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11242))               //for color number
                {
                    strTest = ReadCleanLine(inputFile);

                    clrindex = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11002))               //for line type
                {
                    strTest = ReadRawLine(inputFile);

                    strLinetype = strTest;

                    strTest = "";

                }
                else if (strTest == Resources.StringTable.GetString2(12236))               //for flags
                {
                    strTest = ReadCleanLine(inputFile);

                    // Becomes the construction line's pendingIndex.
                    ent_type = ParseInt(strTest);

                    strTest = "";
                }
                else if (strTest == Resources.StringTable.GetString2(11250))
                {
                    strTest = ReadRawLine(inputFile);

                    // Cast without a range check.
                    weight = (norvoTia.Constants.LineWeightEnum)ParseInt(strTest);

                    strTest = "";
                }
                else if (ParseRecord(strTest, inputFile, xdata) == 1)
                {
                    strTest = "";
                }

                // Same terminator rule as the other readers.
                if (strTest == Resources.StringTable.GetString2(3172))                    //EOF of Segment
                {
                    break;
                }
            }

            // don't draw invisible segments
            if (!isValidEntity)
            {
                return null;
            }

            norvoTia.Objects.sdConstructionLine ln = null;

            // Active properties are set before CreateConstructionLine runs.
            drawArea.ActiveLineWeight = weight;
            drawArea.ActiveLayerStr = strLayer;
            drawArea.ActiveLineTypeStr = strLinetype;
            drawArea.ActiveLineTypeScale = scale;

            // As in ReadRay, the second point passed is P[0] + P[1]. Example: P[0] = (0, 0, 0) and
            // P[1] = (0, 1, 0) give u = (0, 1, 0).
            norvoTia.sdGeometry.Point3D u = P[1] + P[0];

            ln = drawArea.CreateConstructionLine(P[0], u);

            ln.pendingIndex = ent_type;

            // layoutNumber is 0 unless the "70" record was read.
            ln.viewport = FindLayoutByNumber(layoutNumber);

            // The index color is applied before the xdata color, as in the other readers.
            SetEntityColor(ln, clrindex);

            xdata.ApplyLineColor(ln);

            ln.Label = strLabel;

            return ln;
        }


        #endregion

    }
}
