/*
 * Reads one dimension entity from a line-based DXF stream. A loop pairs each marker line with the
 * value lines after it, filling five points, the extrusion vector, layer, colour, flags, text
 * override, and a per-entity copy of a named dimension style with its overrides. After the end
 * marker, sdMath.GetOcsMatrix builds a matrix from the extrusion, and the definition points go
 * through that matrix's inverse. The low bits of the flags then choose a rotated, aligned, angular
 * or three-point angular dimension to create on drawArea, before arrow blocks, style, text style,
 * colour and scale are applied. Arrow blocks not found are queued in DeferredEntities, and any
 * exception yields null.
 */
using System;
using System.IO;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.SymbolTable;
using norvoTia.Constants;
using DxfEntityStore;
using Resources;

namespace DxfImport
{
  internal partial class DxfEntityReader
  {
    /// <summary>
    /// Returns the created dimension, or null when the type is not one of the four handled or when
    /// any step throws; on success the reader sits just after the end marker line.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public sdDimBase ReadDimension2(StreamReader reader)
    {
      try
      {
        string blockName = "";
        string line = "";
        // Defaults to the +Z direction and is overwritten only when the extrusion entry is
        // present.
        norvoTia.sdGeometry.Point3D extrusion = new norvoTia.sdGeometry.Point3D(0.0, 0.0, 1.0);
        // The layer name starts as the same string that ends the read loop, and keeps it when the
        // stream names no layer.
        string layerName = StringTable.GetString2(3172);
        // -1 means no colour entry was read; it is passed as-is to SetEntityColor.
        int colorIndex = -1;
        int dimFlags = 0;
        double rotation = 0.0;
        string styleName = "";
        string textOverride = "";
        string textStyleName = "";
        LineWeightEnum lineWeight = LineWeightEnum.ByLayer;
        // -1.0 marks the linear scale as not overridden; only a different value is written to
        // dimStyleData after creation.
        double linearScale = -1.0;
        string arrow1BlockName = "";
        string arrow2BlockName = "";
        // Five slots filled by the coordinate branches below; slot 2 goes to every Create call as
        // given, while slots 0, 1, 3 and 4 feed defPoints.
        norvoTia.sdGeometry.Point3D[] points = new norvoTia.sdGeometry.Point3D[5];
        for (int index = 0; index < 5; index++)
        {
          points[index] = new norvoTia.sdGeometry.Point3D(0.0, 0.0, 0.0);
        }
        ColorApplier colorApplier = new ColorApplier();
        // Per-entity style that receives the named style's values and the overrides; baseStyle
        // keeps the shared named style for the arrow and active-style steps.
        sdDimStyle dimStyle = new sdDimStyle(null);
        sdDimStyle baseStyle = null;
        do
        {
          // Each pass reads one marker line and, in the matching branch, the value lines that
          // follow it.
          line = ReadCleanLine(reader);
          if (line == StringTable.GetString2(11896))
          {
            // A point takes five lines: x, a line read and ignored, y, another ignored line, then
            // z.
            line = ReadRawLine(reader);
            points[3].x = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[3].y = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[3].z = ParseDouble(line);
            // Clearing line after a handled entry stops a value that happens to equal the end
            // marker from ending the loop.
            line = "";
          }
          else if (line == StringTable.GetString2(11912))
          {
            line = ReadRawLine(reader);
            points[2].x = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[2].y = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[2].z = ParseDouble(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11944))
          {
            line = ReadRawLine(reader);
            points[0].x = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[0].y = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[0].z = ParseDouble(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11960))
          {
            line = ReadRawLine(reader);
            points[1].x = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[1].y = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[1].z = ParseDouble(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11976))
          {
            line = ReadRawLine(reader);
            points[4].x = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[4].y = ParseDouble(line);
            line = ReadRawLine(reader);
            line = ReadRawLine(reader);
            points[4].z = ParseDouble(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11260))
          {
            line = ReadRawLine(reader);
            ParseDouble(line);
            line = "";
          }
          else if (line == StringTable.GetString2(12182))
          {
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
          else if (line == StringTable.GetString2(10414))
          {
            line = ReadRawLine(reader);
            dimFlags = ParseInt(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11284))
          {
            // Entries in this and the following consume-only branches are read without use, so
            // that the next pass starts on a marker line rather than on a value.
            line = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(11336))
          {
            line = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(11268))
          {
            line = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(11292))
          {
            line = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(4816))
          {
            // The override text is kept exactly as ReadRawLine returns it, with no parsing.
            textOverride = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(12750))
          {
            line = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(12040))
          {
            line = ReadRawLine(reader);
            line = "";
          }
          else if (line == StringTable.GetString2(10984))
          {
            line = ReadRawLine(reader);
            styleName = line;
            // The found style is kept in baseStyle and copied into dimStyle; overrides read before
            // this entry were applied to dimStyle ahead of this Copy call.
            baseStyle = drawArea.DimStyles.Find(styleName);
            dimStyle.Copy(baseStyle);
            line = "";
          }
          else if (line == StringTable.GetString2(10978))
          {
            line = ReadRawLine(reader);
            blockName = line;
            // The name is kept for the block move after creation and is also added to
            // drawArea.StringItems.
            drawArea.StringItems.Add(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11276))
          {
            line = ReadRawLine(reader);
            rotation = ParseDouble(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11250))
          {
            line = ReadRawLine(reader);
            // The integer is cast straight to LineWeightEnum with no range check.
            lineWeight = (LineWeightEnum) ParseInt(line);
            line = "";
          }
          else if (line == StringTable.GetString2(11324))
          {
            // An override section starts only when the next line is the section marker; otherwise
            // that line stays in line and is tested against the end marker.
            line = ReadCleanLine(reader);
            if (line == StringTable.GetString2(12758))
            {
              string overrideCode = "";
              // Inside the section, each item follows one of three marker lines. The first item
              // after such a marker is taken as an override code, the next as its value, and the
              // pair is then reset. For example, the sequence marker, code, marker, value applies
              // that value under that code.
              do
              {
                line = ReadCleanLine(reader);
                if (line == StringTable.GetString2(12212) || line == StringTable.GetString2(12774) || line == StringTable.GetString2(12224))
                {
                  if (overrideCode != "")
                  {
                    // The value is read here, so it never goes through the marker test at the top
                    // of this inner loop.
                    line = ReadCleanLine(reader);
                    if (overrideCode == StringTable.GetString2(11368))
                    {
                      // Flag overrides are true for any value other than the compared string.
                      dimStyle.ExtLine1 = line != StringTable.GetString2(4816);
                    }
                    else if (overrideCode == StringTable.GetString2(11424))
                    {
                      dimStyle.ExtLine2 = line != StringTable.GetString2(4816);
                    }
                    else if (overrideCode == StringTable.GetString2(11260))
                    {
                      dimStyle.OverallScale = ParseDouble(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11268))
                    {
                      dimStyle.ArrowSize = ParseDouble(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11746))
                    {
                      dimStyle.DimLine1 = line != StringTable.GetString2(4816);
                    }
                    else if (overrideCode == StringTable.GetString2(11756))
                    {
                      dimStyle.DimLine2 = line != StringTable.GetString2(4816);
                    }
                    else if (overrideCode == StringTable.GetString2(11432))
                    {
                      int verticalJust = ParseInt(line);
                      dimStyle.TextVerJust = (DimTextVerJust) verticalJust;
                    }
                    else if (overrideCode == StringTable.GetString2(11456))
                    {
                      dimStyle.TextHeight = ParseDouble(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11496))
                    {
                      // Linear scale is held aside rather than set on dimStyle, and is written to
                      // dimStyleData after SetDimStyle.
                      linearScale = ParseDouble(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11526))
                    {
                      dimStyle.DimGap = ParseDouble(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11566))
                    {
                      dimStyle.DimLineForce = ParseInt(line) == 1;
                    }
                    else if (overrideCode == StringTable.GetString2(11576))
                    {
                      dimStyle.TextInside = ParseInt(line) == 1;
                    }
                    else if (overrideCode == StringTable.GetString2(11586))
                    {
                      dimStyle.DimLineInside = ParseInt(line) == 1;
                    }
                    else if (overrideCode == StringTable.GetString2(11596))
                    {
                      int dimLineColor = ParseInt(line);
                      // SetColorIndex receives the style's existing colour object and the parsed
                      // index.
                      SetColorIndex(dimStyle.DimLineColor, dimLineColor);
                    }
                    else if (overrideCode == StringTable.GetString2(11606))
                    {
                      int extLineColor = ParseInt(line);
                      SetColorIndex(dimStyle.ExtLineColor, extLineColor);
                    }
                    else if (overrideCode == StringTable.GetString2(11616))
                    {
                      int textColor = ParseInt(line);
                      SetColorIndex(dimStyle.TextColor, textColor);
                    }
                    else if (overrideCode == StringTable.GetString2(11726))
                    {
                      dimStyle.TextMovement = (TextMoveEnum) ParseInt(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11806))
                    {
                      dimStyle.DimFit = (DimFitEnum) ParseInt(line);
                    }
                    else if (overrideCode == StringTable.GetString2(11036))
                    {
                      // Text style and arrow names are only remembered here and are looked up in
                      // drawArea's tables after the loop.
                      textStyleName = line;
                    }
                    else if (overrideCode == StringTable.GetString2(11856))
                    {
                      arrow1BlockName = line;
                    }
                    else if (overrideCode == StringTable.GetString2(11866))
                    {
                      arrow2BlockName = line;
                    }
                    // Resetting makes the next marker begin a new code/value pair.
                    overrideCode = "";
                  }
                  else
                  {
                    overrideCode = ReadCleanLine(reader);
                  }
                }
              }
              while (line != StringTable.GetString2(10852));
            }
          }
          else if (ReadIntVariable(line, reader, colorApplier) == 1)
          {
            // When ReadIntVariable returns 1 the line is cleared; any other return leaves line to
            // be tested against the end marker.
            line = "";
          }
        }
        while (line != StringTable.GetString2(3172));
        norvoTia.sdGeometry.sdMatrix ocsMatrix = new norvoTia.sdGeometry.sdMatrix();
        ocsMatrix.SetIdentity();
        norvoTia.sdGeometry.sdMath.GetOcsMatrix(extrusion, ocsMatrix);
        // defPoints reorders the read points: slots 0 and 1 come from points 0 and 1, slot 2 from
        // point 3 and slot 3 from point 4, all before the inverse transform.
        norvoTia.sdGeometry.Point3D[] defPoints = new norvoTia.sdGeometry.Point3D[5];
        defPoints[0] = points[0];
        defPoints[1] = points[1];
        defPoints[2] = points[3];
        defPoints[3] = points[4];
        norvoTia.sdGeometry.sdMatrix inverseOcs = ocsMatrix.Inverse();
        inverseOcs.TransFormPts(defPoints);
        norvoTia.sdGeometry.Point3D textPoint = points[2];
        ocsMatrix.TransFormPts(ref textPoint);
        // The 128, 64 and 32 bits are removed one at a time to leave the type. For example, 161
        // loses 128 to give 33, is below 64, then loses 32 to give 1, which is an aligned
        // dimension.
        int dimType = dimFlags;
        if (dimType / 128 >= 1)
          dimType -= 128;
        if (dimType / 64 >= 1)
          dimType -= 64;
        if (dimType / 32 >= 1)
          dimType -= 32;
        // A found named style becomes drawArea's active dimension style; when none was found, the
        // first entry of the style list is used only for the arrow lookups below, and the active
        // style is left as it was.
        if (baseStyle != null)
          drawArea.ActiveDimStyle = baseStyle;
        else
          baseStyle = drawArea.DimStyles.DimStyleList[0];
        drawArea.ActiveLayerStr = layerName;
        drawArea.ActiveLineWeight = lineWeight;
        // Arrow names start at the default, are replaced by the style's blocks, then by the
        // per-entity override blocks, so the later step wins. A name with no block in
        // drawArea.Blocks keeps the earlier choice and is recorded as missing instead.
        string arrow1Name = sdDrawArea.ConstantDefaultDimArrow;
        string arrow2Name = sdDrawArea.ConstantDefaultDimArrow;
        string missingArrow1 = "";
        string missingArrow2 = "";
        if (baseStyle.Dimblk1Name != "")
        {
          sdBlock block = drawArea.Blocks.Find(baseStyle.Dimblk1Name);
          if (block != null)
            arrow1Name = block.Name;
          else
            missingArrow1 = baseStyle.Dimblk1Name;
        }
        if (baseStyle.Dimblk2Name != "")
        {
          sdBlock block = drawArea.Blocks.Find(baseStyle.Dimblk2Name);
          if (block != null)
            arrow2Name = block.Name;
          else
            missingArrow2 = baseStyle.Dimblk2Name;
        }
        if (arrow1BlockName != "")
        {
          sdBlock block = drawArea.Blocks.Find(arrow1BlockName);
          if (block != null)
            arrow1Name = block.Name;
          else
            missingArrow1 = arrow1BlockName;
        }
        if (arrow2BlockName != "")
        {
          sdBlock block = drawArea.Blocks.Find(arrow2BlockName);
          if (block != null)
            arrow2Name = block.Name;
          else
            missingArrow2 = arrow2BlockName;
        }
        sdDimBase dimension = null;
        // Type 0 is the only one given the matrix and rotation at creation; type 1 gets the matrix
        // through ApplyMatrix afterwards; types 2 and 5 use the transformed points as they are.
        // Other types return null before any style or colour is applied.
        if (dimType == 0)
        {
          dimension = drawArea.CreateDimensionRotated(defPoints[0], defPoints[1], points[2], ocsMatrix, rotation, arrow1Name, arrow2Name);
        }
        else if (dimType == 1)
        {
          dimension = drawArea.CreateDimensionAlign(defPoints[0], defPoints[1], points[2], arrow1Name, arrow2Name);
        }
        else if (dimType == 2)
        {
          // Type 2 passes slots 3, 2 and 1, while type 5 passes slots 0, 3 and 1 and marks the
          // angle as three-point.
          dimension = drawArea.CreateDimensionAngular(defPoints[3], defPoints[2], defPoints[1], points[2], arrow1Name, arrow2Name);
        }
        else if (dimType == 5)
        {
          dimension = drawArea.CreateDimensionAngular(defPoints[0], defPoints[3], defPoints[1], points[2], arrow1Name, arrow2Name);
          (dimension as sdDimAngular).DimAngType = DimAngularType.ThreePoint;
        }
        else
        {
          return null;
        }
        if (missingArrow1 != "" || missingArrow2 != "")
        {
          // Only names that had no block are queued with the dimension; found names were already
          // passed to the Create call.
          DeferredEntities.Add(new DimensionArrowBlocks(missingArrow1, missingArrow2, dimension));
        }
        // dimStyleData is changed only after SetDimStyle, so the per-entity text style and linear
        // scale come after the whole style is set.
        dimension.SetDimStyle(dimStyle);
        dimension.TextOverride = textOverride;
        if (textStyleName != "")
        {
          // An unknown text style name is ignored, and the dimension keeps the text style from its
          // style.
          sdTextStyle textStyle = drawArea.TextStyles.Find(textStyleName);
          if (textStyle != null)
          {
            dimension.dimStyleData.SetTextStyle(textStyle);
          }
        }
        SetEntityColor(dimension, colorIndex);
        if (linearScale != -1.0)
        {
          dimension.dimStyleData.LinearScaleValue = linearScale;
        }
        if (dimType == 1)
          dimension.ApplyMatrix(ocsMatrix);
        dimension.blockName = blockName;
        norvoTia.sdGeometry.Point3D dimLinePoint = points[3];
        inverseOcs.TransFormPts(ref dimLinePoint);
        if (dimension.blockName != "")
        {
          // The block is looked up by the name as read, and is moved along z by slot 2 of
          // defPoints, which is point 3 after the inverse transform.
          sdBlock dimBlock = drawArea.Blocks.Blocks[blockName] as sdBlock;
          if (dimBlock != null)
          {
            dimBlock.Move(new norvoTia.sdGeometry.Point3D(0.0, 0.0, defPoints[2].z));
          }
        }
        // colorApplier, passed to ReadIntVariable for each unmatched marker, is applied to the
        // line colour as the last step.
        colorApplier.ApplyLineColor(dimension);
        return dimension;
      }
      catch (Exception)
      {
        // Any exception returns null, and the reader is left wherever the failure occurred.
        return null;
      }
    }
  }
}
