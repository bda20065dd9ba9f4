/*
 * Builds block-insert and circle entities from a stream of alternating group-code and value lines.
 * Each reader method loops, reading a code line with ReadCleanLine and its value with ReadRawLine,
 * and keeps the values it recognises in locals. Codes it does not recognise go to a shared helper
 * that fills a per-entity ColorApplier. Once the loop stops, ReadInsert looks up the block by name
 * and transforms the insert's OCS points by scale, rotation and extrusion. ReadCircle sets the
 * active layer, line type and weight on the shared drawArea and lets it create the circle. Both
 * return null when group code 62 carries 1.
 */
using DxfEntityStore;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using System;
using System.Collections.Generic;
using System.IO;

namespace DxfImport
{
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Returns null when the entity is marked hidden or when any step throws, because the outer
        /// catch swallows every exception and falls through to the final return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdInsert ReadInsert(StreamReader reader, sdDrawArea targetArea)
        {
            try
            {
                // These defaults stand when their codes are absent: unit scale, no rotation, an
                // insertion point at the origin and an extrusion along +Z.
                Point3D scale = new Point3D(1, 1, 1);
                double rotation = 0;
                Point3D insertPoint = new Point3D(0, 0, 0);
                Point3D extrusion = new Point3D(0, 0, 1);

                int color = 256;


                string layerName = "";
                string blockName = "";
                string code = "";
                string lineType = "0";

                string endMarker = "0";

                string label = "";
                // Collects the values handed to ReadIntVariable during the loop and applies them
                // to the finished insert through ApplyLineColor.
                ColorApplier colorApplier = new ColorApplier();


                int layoutNumber = 0;
                int pendingIndex = 0;
                bool visible = true; //是否打开
                // Attributes read inside the loop are held here until the insert exists, then
                // filtered into its attributeList.
                List<sdBase> attributes = new List<sdBase>();
                do
                {
                    // Each pass reads one group code line, and the branch that matches reads its
                    // value line. Resetting code to "" afterwards stops a value that happens to
                    // equal the end marker from ending the loop.
                    code = ReadCleanLine(reader);
                    if (code == "2")
                    {
                        blockName = ReadRawLine(reader);
                        code = "";
                        //块名
                    }
                    else if (code == "70")
                    {
                        code = ReadRawLine(reader);
                        layoutNumber = ParseInt(code);
                        code = "";
                    }
                    else if (code == "66")
                    {
                        // Unlike the other branches this leaves code as "66", which never equals
                        // the end marker, so the loop still goes on.
                        label = ReadCleanLine(reader);
                    }
                    else if (code == "8")
                    {
                        layerName = ReadRawLine(reader);
                        code = "";
                    }
                    else if (code == "62")
                    {
                        code = ReadRawLine(reader);
                        // A value of 1 marks the entity hidden, but the loop keeps reading its
                        // remaining groups and null is returned only afterwards.
                        int hiddenFlag = ParseInt(code);
                        if (hiddenFlag == 1) //是否打开
                        {
                            visible = false;
                        }
                        code = "";
                    }
                    else if (code == "6")
                    {
                        lineType = ReadRawLine(reader);
                        code = "";
                    }
                    else if (code == "39")
                    {
                        code = ReadRawLine(reader);
                        // Group code 39 carries the colour number here; 256 stays when it is
                        // absent.
                        color = ParseInt(code);
                        code = "";
                    }
                    else if (code == "10")
                    {
                        code = ReadRawLine(reader);
                        insertPoint.x = ParseDouble(code);
                        code = ReadRawLine(reader);
                        code = ReadRawLine(reader);
                        insertPoint.y = ParseDouble(code);
                        code = ReadRawLine(reader);
                        code = ReadRawLine(reader);
                        insertPoint.z = ParseDouble(code);
                        code = "";
                        //插入点
                    }
                    else if (code == "70")
                    {
                        code = ReadRawLine(reader);
                        int followFlag = ParseInt(code);
                        if (followFlag == 1)
                        {
                            endMarker = "标注";
                        }
                        code = "";
                    }
                    else if (code == "41")
                    {
                        code = ReadRawLine(reader);
                        scale.x = ParseDouble(code);
                        code = "";
                        //X缩放比例
                    }
                    else if (code == "42")
                    {
                        code = ReadRawLine(reader);
                        scale.y = ParseDouble(code);
                        code = "";
                        //Y缩放比例
                    }
                    else if (code == "43")
                    {
                        code = ReadRawLine(reader);
                        scale.z = ParseDouble(code);
                        code = "";
                        //Z缩放比例
                    }
                    else if (code == "50")
                    {
                        code = ReadRawLine(reader);
                        rotation = ParseDouble(code);
                        code = "";
                        //旋转角
                    }
                    else if (code == "43")
                    {
                        code = ReadRawLine(reader);
                        ParseDouble(code);
                        code = "";
                    }
                    else if (code == "44")
                    {
                        code = ReadRawLine(reader);
                        ParseDouble(code);
                        code = "";
                    }
                    else if (code == "51")
                    {
                        code = ReadRawLine(reader);
                        ParseDouble(code);
                        code = "";
                    }
                    else if (code == "71")
                    {
                        code = ReadRawLine(reader);
                        ParseDouble(code);
                        code = "";
                    }
                    else if (code == "210")
                    {
                        // Same fixed three-pair layout as the insertion point: x, skip a code
                        // line, y, skip a code line, z.
                        code = ReadRawLine(reader);
                        extrusion.x = ParseDouble(code);
                        code = ReadRawLine(reader);
                        code = ReadRawLine(reader);
                        extrusion.y = ParseDouble(code);
                        code = ReadRawLine(reader);
                        code = ReadRawLine(reader);
                        extrusion.z = ParseDouble(code);
                        code = "";
                        //块体定向
                    }
                    else if (code == "280")
                    {
                        code = ReadCleanLine(reader);
                        pendingIndex = ParseInt(code);
                        code = "";
                    }
                    else if (code == "0")
                    {
                        // A 0 code here starts a nested record that ReadAttribute reads; a null
                        // result is dropped and the loop continues.
                        sdBase attribute = ReadAttribute(reader); //属性值
                        if (attribute != null)
                        {
                            attributes.Add(attribute);
                        }
                        code = "";
                    }
                    else if (ReadIntVariable(code, reader, colorApplier) == 1)
                    {
                        // Codes not matched above go to ReadIntVariable; a result of 1 clears
                        // code, and any other result leaves the code in place for the end-marker
                        // test.
                        code = "";
                    }
                } while (code != endMarker);
                // A hidden insert returns null only after all its groups, including nested
                // attributes, have been read.
                if (!visible) //不打开
                {
                    return null;

                }
                sdBlock sdblk = FindBlock(blockName);

                sdInsert insert = new sdInsert();
                insert.Label = label;
                insert.SetBlock(sdblk);
                insert.document = drawArea;
                insert.LayerName = layerName;
                insert.Label = blockName;
                insert.pendingIndex = pendingIndex;
                // The group 70 number picks the viewport through FindLayoutByNumber; 0 is passed
                // when that group is absent.
                insert.viewport = FindLayoutByNumber(layoutNumber);
                // If applying the colour fails, the error is ignored and the insert is still built
                // and returned.
                try
                {
                    SetEntityColor(insert, color);
                }
                catch (Exception)
                {
                }


                // The insertion point becomes the OCS origin before the transforms below, all of
                // which operate on insert.ocsPoints.
                insert.SetOcsOrigin(insertPoint);
                Point3D origin = new Point3D(0, 0, 0);
                // Only the sign of each scale is kept in ScaleFactors, as -1 or 1, while the
                // magnitude goes into the matrix below. Example: an x scale of -2 gives
                // ScaleFactors.x = -1 and a matrix scale of 2; a zero scale gives 1 and 0.
                if (scale.x < 0)
                {
                    insert.ScaleFactors.x = -1;
                }
                else
                {
                    insert.ScaleFactors.x = 1;
                }
                if (scale.y < 0)
                {
                    insert.ScaleFactors.y = -1;
                }
                else
                {
                    insert.ScaleFactors.y = 1;
                }
                if (scale.z < 0)
                {
                    insert.ScaleFactors.z = -1;
                }
                else
                {
                    insert.ScaleFactors.z = 1;
                }
                // The first three OCS points are scaled first and then rotated by the negated
                // angle; swapping the two steps would scale along rotated axes whenever the scales
                // differ.
                sdMatrix matrix = new sdMatrix();
                matrix.SetIdentity();
                matrix.Scale(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z), origin);
                sdMatrix.TransFormPts(insert.ocsPoints, matrix.mat, 3);

                matrix.SetIdentity();
                matrix.Rotate(origin, insert.ocsPoints[2], -rotation);
                sdMatrix.TransFormPts(insert.ocsPoints, matrix.mat, 3);

                matrix.SetIdentity();
                // The extrusion matrix is applied to four points, so the fourth point, which was
                // neither scaled nor rotated, is transformed too.
                sdMath.GetMatrixDxf(extrusion, matrix);
                matrix.TransFormPts(insert.ocsPoints, 4);
                // The first three points are then shifted by the transformed fourth point.
                // Example: if point 3 becomes (10, 20, 0), a point at (1, 0, 0) becomes (11, 20,
                // 0).
                for (int j = 0; j < 3; j++)
                {
                    insert.ocsPoints[j].x += insert.ocsPoints[3].x;
                    insert.ocsPoints[j].y += insert.ocsPoints[3].y;
                    insert.ocsPoints[j].z += insert.ocsPoints[3].z;
                }
                // Only the transformed fourth point is added to VertexList.
                insert.VertexList.Add(insert.ocsPoints[3]);
                insert.LineType = lineType;
                // UpdateTransform runs after the OCS points and the line type are final.
                insert.UpdateTransform();

                // Values gathered by ReadIntVariable are applied after SetEntityColor, so they
                // take effect last.
                colorApplier.ApplyLineColor(insert);


                for (int s = 0; s < attributes.Count; s++)
                {
                    // The as-cast gives null for entries that are not sdAttribute. Reading Text
                    // then throws, and the empty catch skips that entry. Attributes whose Text is
                    // null are skipped by the check.
                    sdAttribute attribute = attributes[s] as sdAttribute;
                    try
                    {
                        if (attribute.Text != null)
                        {
                            insert.attributeList.Add(attribute);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                // Attributes are adjusted by the inverse transform only when the insert has an
                // owner block.
                if (insert.ownerBlock != null)
                {
                    insert.ApplyInverseToAttributes();
                }
                return insert;
            }
            catch
            {

            }




            // Reached only when the try block throws, since every other path returns inside it.
            return null;
        }

        /// <summary>
        /// Reads circle groups until a pass ends with code "0", then builds the circle through
        /// drawArea.CreateCircle. It returns null when group 62 is 1 or the radius is zero. There
        /// is no catch here, so exceptions thrown while reading reach the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public sdCircle ReadCircle(StreamReader reader)
        {
            string code = "";

            Point3D center = new Point3D(0, 0, 0);
            // Radius defaults to 1, so a circle with no 41 group is still built with unit radius.
            double radius = 1;
            Point3D extrusion = new Point3D(0, 0, 1);

            string layerName = "0";
            // -1 stays as the colour when no 39 group appears, and is still passed to
            // SetEntityColor.
            int color = -1;
            string label = "";
            string lineTypeName = "0";
            LineWeightEnum lineWeight = LineWeightEnum.ByLayer;
            double lineTypeScale = 1;

            ColorApplier colorApplier = new ColorApplier();
            int pendingIndex = 0;
            int layoutNumber = 0;
            bool visible = true; //是否打开

            do
            {
                code = ReadCleanLine(reader);
                if (code == "10")
                {
                    code = ReadRawLine(reader);
                    center.x = ParseDouble(code);
                    code = ReadRawLine(reader);
                    code = ReadRawLine(reader);
                    center.y = ParseDouble(code);
                    code = ReadRawLine(reader);
                    code = ReadRawLine(reader);
                    center.z = ParseDouble(code);
                    code = "";
                }
                else if (code == "62")
                {
                    code = ReadRawLine(reader);
                    int hiddenFlag = ParseInt(code);
                    if (hiddenFlag == 1) //是否打开
                    {
                        visible = false;
                    }
                    code = "";
                }
                else if (code == "70")
                {
                    code = ReadRawLine(reader);
                    layoutNumber = ParseInt(code);
                    code = "";
                }
                else if (code == "66")
                {
                    // Unlike ReadInsert, the 66 value is read raw and code is cleared.
                    label = ReadRawLine(reader);
                    code = "";
                }
                else if (code == "41")
                {
                    code = ReadRawLine(reader);
                    radius = ParseDouble(code);
                    code = "";
                }
                else if (code == "42")
                {
                    code = ReadRawLine(reader);
                    lineTypeScale = ParseDouble(code);
                    code = "";
                }
                else if (code == "210")
                {
                    code = ReadRawLine(reader);
                    extrusion.x = ParseDouble(code);
                    code = ReadRawLine(reader);
                    code = ReadRawLine(reader);
                    extrusion.y = ParseDouble(code);
                    code = ReadRawLine(reader);
                    code = ReadRawLine(reader);
                    extrusion.z = ParseDouble(code);
                    code = "";
                    //拉伸定向
                }
                else if (code == "8")
                {
                    code = ReadRawLine(reader);
                    layerName = code;
                    code = "";
                }
                else if (code == "39")
                {
                    code = ReadRawLine(reader);
                    color = ParseInt(code);
                    code = "";
                }
                else if (code == "6")
                {
                    code = ReadRawLine(reader);
                    lineTypeName = code;
                    code = "";
                }
                else if (code == "370")
                {
                    code = ReadRawLine(reader);
                    // The integer from group 370 is cast directly to LineWeightEnum.
                    lineWeight = (LineWeightEnum)ParseInt(code);
                    code = "";
                }
                else if (code == "280")
                {
                    code = ReadCleanLine(reader);
                    pendingIndex = ParseInt(code);
                    code = "";
                }
                else if (ParseRecord(code, reader, colorApplier) == 1)
                {
                    // ParseRecord gets the remaining codes with colorApplier; a result of 1 clears
                    // code, otherwise a "0" left here ends the loop.
                    code = "";
                }
            } while (code != "0");

            if (!visible) //不打开
            {
                return null;
            }

            // Only an exact zero radius returns null; any other value, negative included, goes on
            // to CreateCircle.
            if (radius == 0) return null;
            sdMatrix sdM = new sdMatrix();
            // The OCS matrix derived from the extrusion direction is passed to CreateCircle
            // together with the center as it was read.
            sdMath.GetOcsMatrix(extrusion, sdM);

            // These active settings are written on the shared drawArea before CreateCircle and
            // stay set on it after this method returns.
            drawArea.ActiveLineWeight = lineWeight;
            drawArea.ActiveLayerStr = layerName;
            drawArea.ActiveLineTypeStr = lineTypeName;
            sdCircle circle = drawArea.CreateCircle(center, radius, sdM);
            circle.pendingIndex = pendingIndex;
            circle.lineTypeScaleValue = lineTypeScale;
            circle.Label = label;

            circle.viewport = FindLayoutByNumber(layoutNumber);
            // SetEntityColor runs before colorApplier.ApplyLineColor, so the values gathered by
            // ParseRecord are applied last.
            SetEntityColor(circle, color);

            colorApplier.ApplyLineColor(circle);


            return circle;
        }
    }
}
