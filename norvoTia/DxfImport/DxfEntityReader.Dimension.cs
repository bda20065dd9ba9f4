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
        /// Reads group lines up to the entity terminator and builds one dimension in drawArea.
        /// Returns null when the skip flag is 1, when the type is unknown, or when any exception is
        /// raised, so the caller cannot tell these cases apart.
        /// </summary>
        public sdDimBase ReadDimension(StreamReader f)
        {
            try
            {
                string strLog = "";
                string buffer = "";
                Point3D oDirection = new Point3D(0, 0, 1);
                string strLayerName = StringTable.GetString2(3172);
                int nLinetypeIndex = -1;
                int nDimFlagInt = 0;
                double dRotation = 0;
                string strDimStyleName = "";
                string textOverride = "";
                string textStyleName = "";
                LineWeightEnum lwDwg = LineWeightEnum.ByLayer;
                double handSeg = -1;
                string dimBlockName = "";
                string dimBlockName1 = "";
                int styleOverrideFlag = 0;
                int nLayoutNumber = 0;
                string strLabel = "";

                int counter = 0;

                // Seven slots are allocated but only the first six are read or used. Unread points
                // stay at the origin.
                Point3D[] dimPts = new Point3D[7];
                for (counter = 0; counter < 7; counter++)
                {
                    dimPts[counter] = new Point3D(0, 0, 0);
                }

                bool saveDwg = true;

                ColorApplier buffScr = new ColorApplier();

                sdDimStyle tmpDimStyle = new sdDimStyle(null);

                sdDimStyle dwgDimStyle = null;

                // Every handled branch sets strLog to "" before the loop test. Without that, a
                // value line that happened to equal the terminator string would end the entity
                // early.
                do
                {
                    strLog = ReadCleanLine(f);

                    if (strLog == StringTable.GetString2(10996))
                    {
                        strLog = ReadCleanLine(f);
                        strLabel = strLog;
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(12174))
                    {
                        strLog = ReadRawLine(f);

                        int bsize = ParseInt(strLog);
                        if (bsize == 1)
                        {
                            saveDwg = false;
                        }
                    }
                    else if (strLog == StringTable.GetString2(11026))
                    {
                        strLog = ReadRawLine(f);

                        nLayoutNumber = ParseInt(strLog);
                    }
                    else if (strLog == StringTable.GetString2(11896))
                    {
                        // Each coordinate value follows its own group-code line. The reads between
                        // x, y and z consume those code lines, so removing one shifts every later
                        // read by a line.
                        strLog = ReadRawLine(f);
                        dimPts[0].x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[0].y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[0].z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11912))
                    {
                        strLog = ReadRawLine(f);
                        dimPts[1].x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[1].y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[1].z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11944))
                    {
                        strLog = ReadRawLine(f);
                        dimPts[2].x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[2].y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[2].z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11960))
                    {
                        strLog = ReadRawLine(f);
                        dimPts[3].x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[3].y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[3].z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11976))
                    {
                        strLog = ReadRawLine(f);
                        dimPts[4].x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[4].y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[4].z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11992))
                    {
                        strLog = ReadRawLine(f);
                        dimPts[5].x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[5].y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        dimPts[5].z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11260))
                    {
                        strLog = ReadRawLine(f);
                        ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(12182))
                    {
                        strLog = ReadRawLine(f);
                        oDirection.x = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        oDirection.y = ParseDouble(strLog);
                        strLog = ReadRawLine(f);
                        strLog = ReadRawLine(f);
                        oDirection.z = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11014))
                    {
                        strLog = ReadRawLine(f);
                        strLayerName = strLog;
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11002))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11242))
                    {
                        strLog = ReadRawLine(f);
                        nLinetypeIndex = ParseInt(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(10414))
                    {
                        strLog = ReadRawLine(f);
                        int iB = ParseInt(strLog);
                        nDimFlagInt = iB;
                        strLog = "";

                    }
                    else if (strLog == StringTable.GetString2(11284))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11336))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11268))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11292))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(4816))
                    {
                        textOverride = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(12750))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(12040))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(10984))
                    {
                        strLog = ReadRawLine(f);

                        strDimStyleName = strLog;
                        dwgDimStyle = drawArea.DimStyles.Find(strDimStyleName);
                        tmpDimStyle.Copy(dwgDimStyle);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(10978))
                    {
                        strLog = ReadRawLine(f);
                        buffer = strLog;
                        drawArea.StringItems.Add(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11276))
                    {
                        strLog = ReadRawLine(f);
                        dRotation = ParseDouble(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11250))
                    {
                        strLog = ReadRawLine(f);
                        int t = ParseInt(strLog);
                        lwDwg = (LineWeightEnum)t;
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(12236))
                    {
                        strLog = ReadCleanLine(f);
                        styleOverrideFlag = ParseInt(strLog);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11344))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11360))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11368))
                    {
                        strLog = ReadRawLine(f);
                        strLog = "";
                    }
                    else if (strLog == StringTable.GetString2(11324))
                    {
                        strLog = ReadCleanLine(f);

                        // The override block is a flat list of marker/name and marker/value pairs.
                        // The first marker stores the override name in tmpStr, the next marker
                        // reads its value and applies it, and tmpStr is then cleared for the next
                        // pair. The inner loop runs until the block-end string.
                        if (strLog == StringTable.GetString2(12758))
                        {
                            string tmpStr = "";
                            do
                            {
                                strLog = ReadCleanLine(f);

                                if (strLog == StringTable.GetString2(12212) || strLog == StringTable.GetString2(12774) || strLog == StringTable.GetString2(12224))
                                {
                                    if (tmpStr != "")
                                    {
                                        strLog = ReadCleanLine(f);

                                        if (tmpStr == StringTable.GetString2(11344))
                                        {
                                            // Any value other than the compared string counts as
                                            // true, including an empty or unparsable value.
                                            tmpDimStyle.TextInsideAlign = (strLog == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11360))
                                        {
                                            tmpDimStyle.TextOutsideAlign = (strLog == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11368))
                                        {
                                            tmpDimStyle.ExtLine1 = (strLog == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11424))
                                        {
                                            tmpDimStyle.ExtLine2 = (strLog == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11260))
                                        {
                                            tmpDimStyle.OverallScale = ParseDouble(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11268))
                                        {
                                            tmpDimStyle.ArrowSize = ParseDouble(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11384))
                                        {
                                            tmpDimStyle.ExtLineExt = ParseDouble(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11746))
                                        {
                                            tmpDimStyle.DimLine1 = (strLog == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11756))
                                        {
                                            tmpDimStyle.DimLine2 = (strLog == StringTable.GetString2(4816)) ? false : true;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11432))
                                        {
                                            int t = ParseInt(strLog);
                                            tmpDimStyle.TextVerJust = (DimTextVerJust)t;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11456))
                                        {
                                            tmpDimStyle.TextHeight = ParseDouble(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11496))
                                        {
                                            // Kept apart from tmpDimStyle and applied only after
                                            // SetDimStyle, with -1 standing for "not given".
                                            handSeg = ParseDouble(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11526))
                                        {
                                            tmpDimStyle.DimGap = ParseDouble(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11566))
                                        {
                                            tmpDimStyle.DimLineForce = (ParseInt(strLog) == 1) ? true : false;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11576))
                                        {
                                            tmpDimStyle.TextInside = (ParseInt(strLog) == 1) ? true : false;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11586))
                                        {
                                            tmpDimStyle.DimLineInside = (ParseInt(strLog) == 1) ? true : false;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11596))
                                        {
                                            int ci = ParseInt(strLog);
                                            SetColorIndex(tmpDimStyle.DimLineColor, ci);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11606))
                                        {
                                            int ci = ParseInt(strLog);
                                            SetColorIndex(tmpDimStyle.ExtLineColor, ci);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11616))
                                        {
                                            int ci = ParseInt(strLog);
                                            SetColorIndex(tmpDimStyle.TextColor, ci);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11706))
                                        {
                                            tmpDimStyle.DimUnit = (DimentionUnit)ParseInt(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11726))
                                        {
                                            tmpDimStyle.TextMovement = (TextMoveEnum)ParseInt(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11806))
                                        {
                                            tmpDimStyle.DimFit = (DimFitEnum)ParseInt(strLog);
                                        }
                                        else if (tmpStr == StringTable.GetString2(11036))
                                        {
                                            textStyleName = strLog;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11856))
                                        {
                                            dimBlockName = strLog;
                                        }
                                        else if (tmpStr == StringTable.GetString2(11866))
                                        {
                                            dimBlockName1 = strLog;
                                        }
                                        tmpStr = "";
                                    }
                                    else
                                    {
                                        tmpStr = ReadCleanLine(f);
                                    }
                                }
                            } while (strLog != StringTable.GetString2(10852));
                        }
                    }
                    else if (ReadIntVariable(strLog, f, buffScr) == 1)
                    {
                        strLog = "";
                    }
                } while (strLog != StringTable.GetString2(3172));

                // The skip flag is checked only after the whole entity has been read, so the
                // stream is left at the next entity even when nothing is created.
                if (!saveDwg)
                {
                    return null;
                }

                sdMatrix ocs_to_wcs_transform = new sdMatrix();
                ocs_to_wcs_transform.SetIdentity();

                sdMath.GetOcsMatrix(oDirection, ocs_to_wcs_transform); //	convert OCS(normal) to WCS(camera)

                Point3D[] dimVertices = new Point3D[6];
                dimVertices[0] = dimPts[0];
                dimVertices[1] = dimPts[1];
                dimVertices[2] = dimPts[2];
                dimVertices[3] = dimPts[3];
                dimVertices[4] = dimPts[4];
                dimVertices[5] = dimPts[5];

                // The points are moved from world into the plane of the extrusion direction using
                // the inverse matrix. Non-rotated types get ocs_to_wcs_transform applied back
                // through ApplyMatrix further down. The rotated type instead receives the matrix
                // as a creation argument.
                sdMatrix matrix2 = ocs_to_wcs_transform.Inverse();
                matrix2.TransFormPts(dimVertices);

                int dimTypeI = nDimFlagInt;
                // The type flag packs extra bits 128, 64 and 32 above the type number; they are
                // removed one by one, highest first. For example, 160 drops 128 to give 32, then
                // drops 32 to give 0, which is rotated, and 33 ends as 1, which is aligned. Each
                // bit is removed at most once, so this is only exact for flag values below 256.
                int int2 = dimTypeI / 128;

                if (int2 >= 1)
                {
                    dimTypeI -= 128;
                }

                int2 = dimTypeI / 64;
                if (int2 >= 1)
                {
                    dimTypeI -= 64;
                }

                int2 = dimTypeI / 32;
                if (int2 >= 1)
                {
                    dimTypeI -= 32;
                }



                // A missing or unnamed style falls back to the first style in the list.
                // tmpDimStyle keeps whatever it held before, which is its default if no style line
                // was read.
                if (dwgDimStyle != null) 
                    drawArea.ActiveDimStyle = dwgDimStyle; 
                else 
                    dwgDimStyle = drawArea.DimStyles.DimStyleList[0];

                drawArea.ActiveLayerStr = strLayerName;
                drawArea.ActiveLineWeight = lwDwg;

                String dim1BlkName = sdDrawArea.ConstantDefaultDimArrow;
                String dim2BlkName = sdDrawArea.ConstantDefaultDimArrow;
                String sDimBlockName1 = "";
                String sDimBlockName2 = "";

                // The arrow names start as the default arrow. A named block that exists replaces
                // it; a name with no block yet is kept in sDimBlockName1/2 for deferred
                // resolution.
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

                // The arrow names given on the entity are checked after the style's, so they win
                // over them. This holds for both the resolved name and the pending one.
                if (dimBlockName != "")
                {
                    sdBlock pDimBlock2 = drawArea.Blocks.Find(dimBlockName);
                    if (pDimBlock2 != null)
                    {
                        dim1BlkName = pDimBlock2.Name;
                    }
                    else
                    {
                        sDimBlockName1 = dimBlockName;
                    }
                }

                if (dimBlockName1 != "")
                {
                    sdBlock pDimBlock2 = drawArea.Blocks.Find(dimBlockName1);
                    if (pDimBlock2 != null)
                    {
                        dim2BlkName = pDimBlock2.Name;
                    }
                    else
                    {
                        sDimBlockName2 = dimBlockName1;
                    }
                }

                sdDimBase pDimension = null;

                if (dimTypeI == 0)
                {
                    pDimension = drawArea.CreateDimensionRotated(dimVertices[2], dimVertices[3], dimVertices[1], ocs_to_wcs_transform, dRotation, dim1BlkName, dim2BlkName);
                }
                else if (dimTypeI == 1)
                {
                    // The aligned dimension line is placed at the perpendicular distance of point
                    // 0 from the 2→3 line, measured at the middle of that line. The sign is
                    // negated to land on point 0's side.
                    Line2D line = new Line2D(dimVertices[2], dimVertices[3]);
                    double dist = line.PerpendicularDist(dimVertices[0].To2D);
                    Point2D ppt = line.PerpendicularPoint(0.5, dist * -1, true);

                    pDimension = drawArea.CreateDimensionAlign(dimVertices[2], dimVertices[3], new Point3D(ppt.x, ppt.y, dimVertices[1].z), dim1BlkName, dim2BlkName);
                }
                else if (dimTypeI == 2)
                {
                    Line2D line1 = new Line2D(dimVertices[2], dimVertices[3]);
                    Line2D line2 = new Line2D(dimVertices[0], dimVertices[5]);
                    Point2D pp = new Point2D();
                    line1.LineIntersectionAtAny(line2, out pp);

                    Point3D newP5 = new Point3D();
                    Point3D newP2 = new Point3D();
                    // If a leg point lies within 0.001 of the intersection of the two lines, the
                    // other point on that line is used instead. Otherwise the angle would have a
                    // zero-length leg.
                    double delta = 0.001;

                    // The intersection has no z, so it takes the z of point 0.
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
                    // Types 3 and 4 build the same radial dimension. Arrow blocks are set
                    // afterwards because this constructor takes no block names.
                    pDimension = drawArea.CreateDimensionRadial(dimVertices[4], dimVertices[0], 0.5, "");
                    pDimension.ArrowBlock1 = dim1BlkName;
                    pDimension.ArrowBlock2 = dim2BlkName;
                }
                else if (dimTypeI == 4)
                {
                    pDimension = drawArea.CreateDimensionRadial(dimVertices[4], dimVertices[0], 0.5, "");
                    pDimension.ArrowBlock1 = dim1BlkName;
                    pDimension.ArrowBlock2 = dim2BlkName;
                }
                else if (dimTypeI == 5)
                {
                    pDimension = drawArea.CreateDimensionAngular(dimVertices[3], dimVertices[4], dimVertices[2], dimVertices[1], dim1BlkName, dim2BlkName);
                    ((sdDimAngular)pDimension).DimAngType = DimAngularType.ThreePoint;
                }
                else //unknown type
                {
                    return null;
                }

                pDimension.Label = strLabel;
                pDimension.pendingIndex = styleOverrideFlag;
                // The layout number is 0 when no layout line was present.
                pDimension.viewport = FindLayoutByNumber(nLayoutNumber);

                // Queued with the dimension itself, so the pending names can be resolved once the
                // blocks have been read later in the file.
                if (sDimBlockName1 != "" || sDimBlockName2 != "")
                {
                    DeferredEntities.Add(new DimensionArrowBlocks(sDimBlockName1, sDimBlockName2, pDimension));
                }


                // Applies the per-entity style copy, including any overrides read from the
                // override block.
                pDimension.SetDimStyle(tmpDimStyle);

                pDimension.TextOverride = textOverride;

                // A text style name that matches no style is ignored, and the text style from
                // tmpDimStyle stays in force.
                if (textStyleName != "")
                {
                    sdTextStyle txtStyle = drawArea.TextStyles.Find(textStyleName);
                    if (txtStyle != null)
                    {
                        pDimension.dimStyleData.SetTextStyle(txtStyle);
                    }
                }

                SetEntityColor(pDimension, nLinetypeIndex);

                if (handSeg != -1)
                {
                    pDimension.dimStyleData.LinearScaleValue = handSeg;
                }

                if (dimTypeI == 0)
                {
                    pDimension.blockName = buffer;
                }
                else if (dimTypeI == 1)
                {
                    pDimension.ApplyMatrix(ocs_to_wcs_transform);
                    pDimension.blockName = buffer;
                }
                else if (dimTypeI == 3 || dimTypeI == 4)
                {
                    pDimension.ApplyMatrix(ocs_to_wcs_transform);
                    pDimension.blockName = buffer;
                }
                else if (dimTypeI == 2 || dimTypeI == 5)
                {
                    pDimension.ApplyMatrix(ocs_to_wcs_transform);
                    pDimension.blockName = buffer;
                }

                // The block named by buffer is shifted to point 2's z and marked exploded. This
                // uses buffer's own lookup, not a later change to blockName.
                if (pDimension.blockName != "")
                {
                    sdBlock pBlk = drawArea.Blocks.Blocks[buffer] as sdBlock;
                    if (pBlk != null)
                    {
                        pBlk.Move(new Point3D(0, 0, dimVertices[2].z));
                        pBlk.IsExploded = true;
                    }
                }

                // Applies the colour values collected by ReadIntVariable during the loop.
                buffScr.ApplyLineColor(pDimension);

                return pDimension;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
