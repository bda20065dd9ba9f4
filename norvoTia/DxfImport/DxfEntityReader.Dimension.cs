/*
 * Reads one dimension entity from a stream of key and value lines and turns it into a drawing
 * dimension. A single loop reads key lines, matches each against string-table entries and consumes
 * the value lines that follow. Values go into locals, a working copy of the named dimension style,
 * or the ColorApplier, until the terminator entry appears. The six definition points are then
 * mapped through the inverse of a matrix built from the direction vector, and flag bits are
 * stripped to pick the dimension type. Arrow blocks are resolved, one drawArea Create method is
 * called, and names that can't be found yet are queued in DeferredEntities. Hidden entities,
 * unknown types and any exception give null.
 */
using System;
using System.IO;

using norvoTia.Main;
using norvoTia.SymbolTable;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.sdGeometry;

namespace DxfImport
{
    using DxfEntityStore;
    using Resources;

    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Expects the stream to sit just after the entity's start marker and reads through its
        /// terminator line. It returns the new dimension or null, and it changes drawArea's active
        /// dimension style, layer and line weight without restoring them.
        /// </summary>
        public sdDimBase ReadDimension(StreamReader f)
        {
            try
            {
                string text = "";
                string blockName = "";
                Point3D oDirection = new Point3D(0, 0, 1);
                // The default layer name is the same string-table entry that ends the read loop
                // below; it holds unless a layer key is read.
                string strLayerName = StringTable.GetString2(3172);
                // -1 means no color was read and is passed as is to SetEntityColor at the end.
                int colorIndex = -1;
                // Holds the raw type value with its flag bits; the type number is derived from it
                // after the loop.
                int dimFlags = 0;
                double dRotation = 0;
                string strDimStyleName = "";
                string textOverride = "";
                string textStyleName = "";
                LineWeightEnum lwDwg = LineWeightEnum.ByLayer;
                // -1 is a sentinel for "not given": the value is applied only when it differs from
                // -1, so a stored value of exactly -1 is treated as absent.
                double linearScale = -1;
                // Per-entity arrow block names from the inline style block; when set, they take
                // precedence over the names on the dimension style.
                string arrow1BlockName = "";
                string arrow2BlockName = "";
                // Copied unchanged onto the created dimension.
                int pendingIndex = 0;
                // Stays 0 when no layout key appears, and is passed to FindLayoutByNumber as is.
                int nLayoutNumber = 0;
                string strLabel = "";

                int counter = 0;

                // The Point3D slots are filled in place by the point branches below, so each must
                // exist before the loop. Slots left unread stay at the origin.
                Point3D[] dimPts = new Point3D[7];
                for (counter = 0; counter < 7; counter++)
                {
                    dimPts[counter] = new Point3D(0, 0, 0);
                }

                bool visible = true;

                // Collects color-related values that ReadIntVariable recognises; they are applied
                // to the finished dimension as the last step.
                ColorApplier colorApplier = new ColorApplier();

                // Working style that receives the named style's settings and then any inline
                // overrides; it is given to the dimension through SetDimStyle.
                sdDimStyle tmpDimStyle = new sdDimStyle(null);

                // Remains null if no style name is read or the name isn't found; after the loop
                // the first style in the list is used instead.
                sdDimStyle dwgDimStyle = null;

                // Every handled branch sets text to "" before the loop test. Without that, a
                // value line that happened to equal the terminator string would end the entity
                // early.
                do
                {
                    text = ReadCleanLine(f);

                    // Label keys are read with ReadCleanLine while most other values use
                    // ReadRawLine; each branch keeps the reader it uses.
                    if (text == StringTable.GetString2(10996))
                    {
                        text = ReadCleanLine(f);
                        strLabel = text;
                        text = "";
                    }
                    else if (text == StringTable.GetString2(12174))
                    {
                        text = ReadRawLine(f);

                        // Only the value 1 hides the entity. The loop still runs to the terminator
                        // so the stream stays in step, and null is returned only afterwards.
                        int hiddenFlag = ParseInt(text);
                        if (hiddenFlag == 1)
                        {
                            visible = false;
                        }
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11026))
                    {
                        text = ReadRawLine(f);

                        nLayoutNumber = ParseInt(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11896))
                    {
                        // Each point branch reads x, discards the next line, reads y, discards the
                        // next line, then reads z. This consumes the key lines between the
                        // coordinates, so a point takes six lines in all including its first key.
                        text = ReadRawLine(f);
                        dimPts[0].x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[0].y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[0].z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11912))
                    {
                        text = ReadRawLine(f);
                        dimPts[1].x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[1].y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[1].z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11944))
                    {
                        text = ReadRawLine(f);
                        dimPts[2].x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[2].y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[2].z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11960))
                    {
                        text = ReadRawLine(f);
                        dimPts[3].x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[3].y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[3].z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11976))
                    {
                        text = ReadRawLine(f);
                        dimPts[4].x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[4].y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[4].z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11992))
                    {
                        text = ReadRawLine(f);
                        dimPts[5].x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[5].y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        dimPts[5].z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11260))
                    {
                        // The value is parsed and dropped; only the line is consumed.
                        text = ReadRawLine(f);
                        ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(12182))
                    {
                        // Direction vector used to build the coordinate transform after the loop;
                        // it stays (0, 0, 1) when absent.
                        text = ReadRawLine(f);
                        oDirection.x = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        oDirection.y = ParseDouble(text);
                        text = ReadRawLine(f);
                        text = ReadRawLine(f);
                        oDirection.z = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11014))
                    {
                        text = ReadRawLine(f);
                        strLayerName = text;
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11002))
                    {
                        // These keys are recognised only to consume and discard their single value
                        // line, so it isn't mistaken for a key.
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11242))
                    {
                        text = ReadRawLine(f);
                        colorIndex = ParseInt(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(10414))
                    {
                        text = ReadRawLine(f);
                        dimFlags = ParseInt(text);
                        text = "";

                    }
                    else if (text == StringTable.GetString2(11284))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11336))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11268))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11292))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(4816))
                    {
                        // Stored straight into textOverride and applied to the dimension unchanged
                        // after it is created.
                        textOverride = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(12750))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(12040))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(10984))
                    {
                        // The named style is copied into tmpDimStyle here. Inline overrides that
                        // appear before this key are overwritten by the copy, and overrides after
                        // it survive.
                        text = ReadRawLine(f);

                        strDimStyleName = text;
                        dwgDimStyle = drawArea.DimStyles.Find(strDimStyleName);
                        tmpDimStyle.Copy(dwgDimStyle);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(10978))
                    {
                        text = ReadRawLine(f);
                        blockName = text;
                        // Besides keeping the name locally, it is registered in
                        // drawArea.StringItems as it is read.
                        drawArea.StringItems.Add(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11276))
                    {
                        text = ReadRawLine(f);
                        dRotation = ParseDouble(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11250))
                    {
                        text = ReadRawLine(f);
                        // The integer is cast to the enum without a range check and becomes the
                        // active line weight.
                        lwDwg = (LineWeightEnum)ParseInt(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(12236))
                    {
                        text = ReadCleanLine(f);
                        pendingIndex = ParseInt(text);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11344))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11360))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11368))
                    {
                        text = ReadRawLine(f);
                        text = "";
                    }
                    else if (text == StringTable.GetString2(11324))
                    {
                        // Opens an inline style-override block only if the next line matches the
                        // expected marker; otherwise the line read here is left in text.
                        text = ReadCleanLine(f);

                        if (text == StringTable.GetString2(12758))
                        {
                            string tmpStr = "";
                            // Reads entries until the closing marker. Each name and each value is
                            // preceded by one of three marker lines: the first marker loads the
                            // variable name into tmpStr, and the next reads its value and
                            // dispatches on that name. For example, marker, name, marker, 2.5 sets
                            // the matching property to 2.5.
                            do
                            {
                                text = ReadCleanLine(f);

                                if (text == StringTable.GetString2(12212) || text == StringTable.GetString2(12774) || text == StringTable.GetString2(12224))
                                {
                                    if (tmpStr != "")
                                    {
                                        text = ReadCleanLine(f);

                                        if (tmpStr == StringTable.GetString2(11344))
                                        {
                                            // Flag overrides are true unless the value equals the
                                            // same string-table entry used as the text-override
                                            // key.
                                            tmpDimStyle.TextInsideAlign = (text == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11360))
                                        {
                                            tmpDimStyle.TextOutsideAlign = (text == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11368))
                                        {
                                            tmpDimStyle.ExtLine1 = (text == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11424))
                                        {
                                            tmpDimStyle.ExtLine2 = (text == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11260))
                                        {
                                            tmpDimStyle.OverallScale = ParseDouble(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11268))
                                        {
                                            tmpDimStyle.ArrowSize = ParseDouble(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11384))
                                        {
                                            tmpDimStyle.ExtLineExt = ParseDouble(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11746))
                                        {
                                            tmpDimStyle.DimLine1 = (text == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11756))
                                        {
                                            tmpDimStyle.DimLine2 = (text == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11432))
                                        {
                                            tmpDimStyle.TextVerJust = (DimTextVerJust)ParseInt(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11456))
                                        {
                                            tmpDimStyle.TextHeight = ParseDouble(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11496))
                                        {
                                            // Kept in a local rather than on tmpDimStyle; it is
                                            // written to the dimension's style data after
                                            // SetDimStyle.
                                            linearScale = ParseDouble(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11526))
                                        {
                                            tmpDimStyle.DimGap = ParseDouble(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11566))
                                        {
                                            tmpDimStyle.DimLineForce = (ParseInt(text) == 1) ? true : false;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11576))
                                        {
                                            tmpDimStyle.TextInside = (ParseInt(text) == 1) ? true : false;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11586))
                                        {
                                            tmpDimStyle.DimLineInside = (ParseInt(text) == 1) ? true : false;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11596))
                                        {
                                            int ci = ParseInt(text);
                                            // The color index is applied to the existing color
                                            // object on the working style rather than replacing
                                            // it.
                                            SetColorIndex(tmpDimStyle.DimLineColor, ci);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11606))
                                        {
                                            int ci = ParseInt(text);
                                            SetColorIndex(tmpDimStyle.ExtLineColor, ci);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11616))
                                        {
                                            int ci = ParseInt(text);
                                            SetColorIndex(tmpDimStyle.TextColor, ci);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11706))
                                        {
                                            tmpDimStyle.DimUnit = (DimentionUnit)ParseInt(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11726))
                                        {
                                            tmpDimStyle.TextMovement = (TextMoveEnum)ParseInt(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11806))
                                        {
                                            tmpDimStyle.DimFit = (DimFitEnum)ParseInt(text);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11036))
                                        {
                                            // Only the name is kept here; it is looked up among
                                            // drawArea.TextStyles after creation and ignored if no
                                            // style has that name.
                                            textStyleName = text;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11856))
                                        {
                                            arrow1BlockName = text;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11866))
                                        {
                                            arrow2BlockName = text;
                                        }
                                        // Clearing tmpStr makes the next marker read a name again,
                                        // keeping names and values in strict alternation.
                                        tmpStr = "";
                                    }
                                    else
                                    {
                                        // A marker with no pending name reads the variable name
                                        // that follows it.
                                        tmpStr = ReadCleanLine(f);
                                    }
                                }
                            } while (text != StringTable.GetString2(10852));
                        }
                    }
                    else if (ReadIntVariable(text, f, colorApplier) == 1)
                    {
                        text = "";
                    }
                } while (text != StringTable.GetString2(3172));

                // The hidden check comes before any drawing state changes, so a hidden entity
                // leaves the active style, layer and line weight untouched.
                if (!visible)
                {
                    return null;
                }

                sdMatrix ocs_to_wcs_transform = new sdMatrix();
                ocs_to_wcs_transform.SetIdentity();

                // Builds the transform from the direction vector in place, starting from the
                // identity matrix.
                sdMath.GetOcsMatrix(oDirection, ocs_to_wcs_transform); //	convert OCS(normal) to WCS(camera)

                // Only the first six points are used; the inverse transform is applied to these in
                // place.
                Point3D[] dimVertices = new Point3D[6];
                dimVertices[0] = dimPts[0];
                dimVertices[1] = dimPts[1];
                dimVertices[2] = dimPts[2];
                dimVertices[3] = dimPts[3];
                dimVertices[4] = dimPts[4];
                dimVertices[5] = dimPts[5];

                // Points go through the inverse here. Types 1 to 5 later get the forward matrix
                // through ApplyMatrix, while type 0 receives it in its constructor.
                sdMatrix matrix2 = ocs_to_wcs_transform.Inverse();
                matrix2.TransFormPts(dimVertices);

                // Strips the flag values 128, 64 and 32, each at most once. For example, 160 gives
                // 160/128 = 1, leaving 32; 32/64 = 0; 32/32 = 1, leaving 0, a rotated dimension.
                // Negative values are not reduced and reach the unknown-type branch.
                int dimTypeI = dimFlags;
                int bits = dimTypeI / 128;

                if (bits >= 1)
                {
                    dimTypeI -= 128;
                }

                bits = dimTypeI / 64;
                if (bits >= 1)
                {
                    dimTypeI -= 64;
                }

                bits = dimTypeI / 32;
                if (bits >= 1)
                {
                    dimTypeI -= 32;
                }



                // A style found by name becomes the active style; without one, the first listed
                // style is used only to read arrow block names below.
                if (dwgDimStyle != null) 
                    drawArea.ActiveDimStyle = dwgDimStyle; 
                else 
                    dwgDimStyle = drawArea.DimStyles.DimStyleList[0];

                // These drawing-wide settings are changed before the Create calls and are not
                // reset afterwards.
                drawArea.ActiveLayerStr = strLayerName;
                drawArea.ActiveLineWeight = lwDwg;

                // Both arrows default to the drawing's constant arrow block unless a style or
                // entity arrow block is found.
                String dim1BlkName = sdDrawArea.ConstantDefaultDimArrow;
                String dim2BlkName = sdDrawArea.ConstantDefaultDimArrow;
                String sDimBlockName1 = "";
                String sDimBlockName2 = "";

                // Arrow names from the style are resolved first. A block found now replaces the
                // default, and one not yet present keeps the default while its name is saved for
                // deferred resolution.
                if (dwgDimStyle.Dimblk1Name != "")
                {
                    sdBlock pDimBlock = drawArea.Blocks.Find(dwgDimStyle.Dimblk1Name);
                    if (pDimBlock != null)
                    {
                        dim1BlkName = pDimBlock.Name;
                    }
                    else
                    {
                        sDimBlockName1 = dwgDimStyle.Dimblk1Name;
                    }
                }

                if (dwgDimStyle.Dimblk2Name != "")
                {
                    sdBlock pDimBlock = drawArea.Blocks.Find(dwgDimStyle.Dimblk2Name);
                    if (pDimBlock != null)
                    {
                        dim2BlkName = pDimBlock.Name;
                    }
                    else
                    {
                        sDimBlockName2 = dwgDimStyle.Dimblk2Name;
                    }
                }

                // Entity-level arrow names are checked after the style's, so they override them
                // when given.
                if (arrow1BlockName != "")
                {
                    sdBlock pDimBlock2 = drawArea.Blocks.Find(arrow1BlockName);
                    if (pDimBlock2 != null)
                    {
                        dim1BlkName = pDimBlock2.Name;
                    }
                    else
                    {
                        sDimBlockName1 = arrow1BlockName;
                    }
                }

                if (arrow2BlockName != "")
                {
                    sdBlock pDimBlock2 = drawArea.Blocks.Find(arrow2BlockName);
                    if (pDimBlock2 != null)
                    {
                        dim2BlkName = pDimBlock2.Name;
                    }
                    else
                    {
                        sDimBlockName2 = arrow2BlockName;
                    }
                }

                sdDimBase pDimension = null;

                if (dimTypeI == 0)
                {
                    // Rotated linear dimension from the two measured points (2 and 3) and the
                    // dimension-line point (1), with the rotation angle and the transform passed
                    // in.
                    pDimension = drawArea.CreateDimensionRotated(dimVertices[2], dimVertices[3], dimVertices[1], ocs_to_wcs_transform, dRotation, dim1BlkName, dim2BlkName);
                }
                else if (dimTypeI == 1)
                {
                    // The aligned case rebuilds its dimension-line location: it takes the 2D
                    // perpendicular distance of point 0 from the line through points 2 and 3. It
                    // then asks the line for a point using 0.5 and the negated distance, and keeps
                    // point 1's z.
                    Line2D line = new Line2D(dimVertices[2], dimVertices[3]);
                    double dist = line.PerpendicularDist(dimVertices[0].To2D);
                    Point2D ppt = line.PerpendicularPoint(0.5, dist * -1, true);

                    pDimension = drawArea.CreateDimensionAlign(dimVertices[2], dimVertices[3], new Point3D(ppt.x, ppt.y, dimVertices[1].z), dim1BlkName, dim2BlkName);
                }
                else if (dimTypeI == 2)
                {
                    // The angle vertex is where the line through points 2 and 3 meets the line
                    // through points 0 and 5. The intersection's return value is not checked.
                    Line2D line1 = new Line2D(dimVertices[2], dimVertices[3]);
                    Line2D line2 = new Line2D(dimVertices[0], dimVertices[5]);
                    Point2D pp = new Point2D();
                    line1.LineIntersectionAtAny(line2, out pp);

                    Point3D newP5 = new Point3D();
                    Point3D newP2 = new Point3D();
                    // Tolerance in drawing units for deciding that a leg endpoint lies on the
                    // vertex. In that case the other point of the same leg is used, so neither leg
                    // starts and ends at the vertex.
                    double delta = 0.001;

                    Point3D mp = new Point3D(pp, dimVertices[0].z);
                    newP5 = dimVertices[4];
                    if (Math.Abs(dimVertices[4].Distance(mp)) < delta)
                    {
                        newP5 = dimVertices[0];
                    }
                    newP2 = dimVertices[3];
                    if (Math.Abs(dimVertices[3].Distance(mp)) < delta)
                    {
                        newP2 = dimVertices[2];
                    }

                    pDimension = drawArea.CreateDimensionAngular(newP5, mp, newP2, dimVertices[1], dim1BlkName, dim2BlkName);
                }
                else if (dimTypeI == 3)
                {
                    // Both points of a diameter dimension lie on the circle at the two ends of the
                    // diameter, so its centre is midway between them. Arrow blocks are set
                    // afterwards because this constructor takes no block names.
                    pDimension = drawArea.CreateDiameterDimension(dimVertices[0].midPoint(dimVertices[4]), dimVertices[4], 0.5, "");
                    pDimension.ArrowBlock1 = dim1BlkName;
                    pDimension.ArrowBlock2 = dim2BlkName;
                }
                else if (dimTypeI == 4)
                {
                    // The centre is the definition point (group 10) and the point on the circle
                    // is group 15. Arrow blocks are set afterwards because this constructor takes
                    // no block names.
                    pDimension = drawArea.CreateDimensionRadial(dimVertices[0], dimVertices[4], 0.5, "");
                    pDimension.ArrowBlock1 = dim1BlkName;
                    pDimension.ArrowBlock2 = dim2BlkName;
                }
                else if (dimTypeI == 5)
                {
                    // Three-point angular: point 3 and point 4 with point 2 between them, and
                    // point 1 giving the arc location. The type is set after creation through a
                    // cast to sdDimAngular.
                    pDimension = drawArea.CreateDimensionAngular(dimVertices[3], dimVertices[4], dimVertices[2], dimVertices[1], dim1BlkName, dim2BlkName);
                    ((sdDimAngular)pDimension).DimAngType = DimAngularType.ThreePoint;
                }
                else //unknown type
                {
                    // Unknown types return before any dimension is created, but the layer, line
                    // weight and style changes above remain.
                    return null;
                }

                pDimension.Label = strLabel;
                pDimension.pendingIndex = pendingIndex;
                // Layout 0, the default when no layout key was read, is looked up like any other
                // number.
                pDimension.viewport = FindLayoutByNumber(nLayoutNumber);

                // Arrow names that matched no block at read time are queued with the dimension, so
                // they can be resolved once more blocks are loaded.
                if (sDimBlockName1 != "" || sDimBlockName2 != "")
                {
                    DeferredEntities.Add(new DimensionArrowBlocks(sDimBlockName1, sDimBlockName2, pDimension));
                }


                // The working style goes on after creation and the deferral, so the named style
                // and inline overrides replace whatever style the constructor used.
                pDimension.SetDimStyle(tmpDimStyle);

                pDimension.TextOverride = textOverride;

                if (textStyleName != "")
                {
                    sdTextStyle txtStyle = drawArea.TextStyles.Find(textStyleName);
                    if (txtStyle != null)
                    {
                        // A named text style that doesn't exist is skipped silently, leaving the
                        // style's own text settings.
                        pDimension.dimStyleData.SetTextStyle(txtStyle);
                    }
                }

                // Entity color is set here; colors gathered by colorApplier are applied later, as
                // the very last step.
                SetEntityColor(pDimension, colorIndex);

                if (linearScale != -1)
                {
                    pDimension.dimStyleData.LinearScaleValue = linearScale;
                }

                // Every known type stores blockName; only types 1 to 5 also get the forward
                // transform, since type 0 took it at construction.
                if (dimTypeI == 0)
                {
                    pDimension.blockName = blockName;
                }
                else if (dimTypeI == 1)
                {
                    pDimension.ApplyMatrix(ocs_to_wcs_transform);
                    pDimension.blockName = blockName;
                }
                else if (dimTypeI == 3 || dimTypeI == 4)
                {
                    pDimension.ApplyMatrix(ocs_to_wcs_transform);
                    pDimension.blockName = blockName;
                }
                else if (dimTypeI == 2 || dimTypeI == 5)
                {
                    pDimension.ApplyMatrix(ocs_to_wcs_transform);
                    pDimension.blockName = blockName;
                }

                // The block named by blockName is shifted to point 2's z and marked exploded. This
                // uses the local blockName's own lookup, not a later change to pDimension.blockName.
                if (pDimension.blockName != "")
                {
                    // The lookup uses the local blockName; the cast with "as" gives null for a
                    // non-block entry, which is skipped.
                    sdBlock pBlk = drawArea.Blocks.Blocks[blockName] as sdBlock;
                    if (pBlk != null)
                    {
                        pBlk.Move(new Point3D(0, 0, dimVertices[2].z));
                        pBlk.IsExploded = true;
                    }
                }

                // Applied last, so colors gathered while reading are set after the entity color
                // above.
                colorApplier.ApplyLineColor(pDimension);

                return pDimension;
            }
            catch (Exception)
            {
                // Any exception during reading or building gives null, and the stream is left
                // wherever reading stopped.
                return null;
            }

        }
    }
}
