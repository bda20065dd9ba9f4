/*
 * Loads a DXF text file into a drawing area and returns its top-level drawing entities, and also
 * writes the header part of a DXF file. ReadEntities makes three forward passes over one
 * StreamReader. The first pass reads tables and block definitions into drawArea until an end
 * marker. The second reads entities until another marker, and the third reads line styles and
 * layout pages until the end of the stream. References that can point forward in the file (insert
 * blocks, leader annotations, multiline styles, arrow blocks) are gathered in shared fields during
 * the passes and resolved afterwards. WriteHeader reads drawArea, which only ReadEntities assigns
 * here.
 */
using norvoTia.Interface;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.sdGeometry;
using norvoTia.SymbolTable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Export;
using Resources;

namespace DxfImport
{
    /// <summary>
    /// Класс за импорт на DXF файлове
    /// </summary>
    internal partial class DxfEntityReader
    {
        /// <summary>
        /// Tables, blocks, views, styles and layers are written straight into area; only entities
        /// come back in the list. An entity that throws while being read is dropped, and reading
        /// goes on with the next line. A failure outside the per-entity handlers returns what was
        /// collected so far and skips every linking step after the trailing pass.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<sdBase> ReadEntities(string fileName, sdDrawArea area)
        {
            List<sdBase> entities = new List<sdBase>();
            // This path is used only to delete that file, if it exists, on each way out after the
            // first pass.
            string tempFileName = StringTable.GetString2(16702);
            FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Encoding encoding = Encoding.Default;

            StreamReader reader = new StreamReader(stream, encoding);
            // The reader keeps cross-reference state in fields, so these are emptied first;
            // otherwise a second import would link leaders, multilines or arrow blocks to objects
            // from an earlier file.
            AnnotationsByHandle.Clear();
            Leaders.Clear();
            MlinesByStyleName.Clear();
            DeferredEntities.Clear();
            InstanceCounter = 0;

            List<sdBlock> spaceBlocks = new List<sdBlock>();

            // The field is set before any reading starts, because the final fix-ups below and
            // WriteHeader use drawArea, not the parameter.
            drawArea = area;

            // Multiline types, dimension styles, string items, text styles and views are reset so
            // that the definitions read from the file replace what the area held before.
            drawArea.MLineTypes.ResetToDefault();
            DimStyle = new sdDimStyle(drawArea);
            SecondaryDimStyle = new sdDimStyle(drawArea);

            drawArea.StringItems.Clear();

            Color activeColor = area.ActiveLineColor.RGBColor;
            string activeLayer = area.ActiveLayer.Name;

            string code = StringTable.GetString2(16716);

            drawArea.TextStyles.RemoveAll();
            drawArea.TextStyles.ResetToDefaultStyle();
            drawArea.GetViewList().Clear();

            // The do-while reads at least one line, so the initial value of code is never
            // compared. The loop ends only when a line equals the end marker.
            do
            {
                code = ReadCleanLine(reader);
                // Every line is offered to ReadDimStyleVariable first. When it returns true, the
                // line was handled there and none of the table or block branches is tried.
                if (ReadDimStyleVariable(reader, code) == true)
                {
                }
                else
                {
                    if (code == StringTable.GetString2(10356))
                    {
                        ReadTextStyle(reader);
                    }
                    else if (code == StringTable.GetString2(13766))
                    {
                        ReadView(reader);
                    }
                    else if (code == StringTable.GetString2(13780))
                    {
                        // A block that fails to read is discarded silently, and the first pass
                        // continues with the next line.
                        try
                        {
                            sdBlock block = ReadBlock(reader);

                            if (block != null)
                            {

                                string blockName = block.Name.ToLower();
                                // The lower-cased name is tested for either of two substrings.
                                // Matching blocks go to spaceBlocks instead of area.Blocks, and
                                // their viewport children are handed to their viewports at the end
                                // of the import.
                                if (blockName.Contains(StringTable.GetString2(13794)) || blockName.Contains(StringTable.GetString2(13820)))
                                {
                                    spaceBlocks.Add(block);
                                }
                                else
                                {
                                    area.Blocks.Add(block);
                                }

                            }
                        }
                        catch
                        {
                        }
                    }
                    else if (code == StringTable.GetString2(13846))
                    {
                        ReadBlockRecord(reader);
                    }
                    else if (code == StringTable.GetString2(10502))
                    {
                        ReadLayer(reader);
                    }
                    else if (code == StringTable.GetString2(10516))
                    {

                        ReadLineType(reader);
                    }
                    else if (code == StringTable.GetString2(10438))
                    {
                        ReadDimStyle(reader);
                    }

                }
            } while (code != StringTable.GetString2(13874));


            // Binding runs after the first pass, so every block in that pass has already been read
            // when an insert's Label is looked up. An insert whose block is not found keeps no
            // block and is left unchanged. For a found block, the block is set before the
            // transform is rebuilt and applied to the attributes, and then the colour is taken
            // from the block.
            foreach (sdInsert insert in PendingInserts)
            {
                sdBlock referencedBlock = FindBlock(insert.Label);
                if (referencedBlock != null)
                {
                    insert.SetBlock(referencedBlock);
                    insert.UpdateTransform();
                    insert.ApplyInverseToAttributes();
                    insert.SetColorFromBlock(insert.LineColor.RGBColor);
                }
            }

            // Arrow blocks for deferred entities are resolved here, once all block definitions are
            // known.
            int index = 0;
            for (index = 0; index < DeferredEntities.Count; index++)
            {
                DeferredEntities[index].ResolveArrowBlocks(drawArea);
            }

            // Second pass: Peek returns -1 at the end of the stream, so the loop also stops there
            // if the break marker never appears.
            try
            {
                while (reader.Peek() > -1)
                {
                    try
                    {
                        code = ReadCleanLine(reader);

                        // One marker ends the entity pass. The next branch matches another marker
                        // and does nothing with it, so that line falls into no other branch.
                        if (code == StringTable.GetString2(13894))
                        {
                            break;
                        }
                        else if (code == StringTable.GetString2(13912))
                        {
                        }
                        else if (code == StringTable.GetString2(12346))
                        {
                            // ActiveText is set before ReadLineObject runs. The object it returns
                            // is not added to entities.
                            ActiveText = StringTable.GetString2(13922);
                            sdBase lineObject = ReadLineObject(reader);
                        }
                        else if (code == StringTable.GetString2(12588))
                        {
                            sdPolyhatch hatch = ReadPolyhatch(reader);
                            if (hatch != null)
                            {
                                entities.Add(hatch);
                            }
                        }
                        else if (code == StringTable.GetString2(12532))
                        {
                            sdText text = ReadText(reader);
                            if (text != null)
                            {
                                entities.Add(text);
                            }
                        }
                        else if (code == StringTable.GetString2(12544))
                        {
                            sdMText mtext = ReadMText(reader);
                            if (mtext != null)
                            {
                                entities.Add(mtext);
                            }
                        }
                        else if (code == StringTable.GetString2(12558))
                        {
                            sdLeader leader = ReadLeader(reader);
                            if (leader != null)
                            {
                                entities.Add(leader);
                            }
                        }
                        else if (code == StringTable.GetString2(12400))
                        {
                            sd3DFace face = Read3DFace(reader);
                            if (face != null)
                            {
                                entities.Add(face);
                            }
                        }
                        else if (code == StringTable.GetString2(12416))
                        {
                            sdSolid solid = ReadSolid(reader);
                            if (solid != null)
                            {
                                // Some entity types are regenerated or have their bounds updated
                                // before they are added. The arc branch adds first and then
                                // regenerates the same reference, which gives the same result.
                                solid.Regen();
                                entities.Add(solid);
                            }
                        }
                        else if (code == StringTable.GetString2(12364))
                        {
                            sdBase polyline = ReadPolyline(reader);

                            if (polyline != null)
                            {
                                polyline.UpdateBounds();
                                entities.Add(polyline);
                            }
                        }
                        else if (code == StringTable.GetString2(12508))
                        {
                            sdBase ray = ReadRay(reader);

                            if (ray != null)
                            {
                                ray.Regen();
                                entities.Add(ray);
                            }
                        }
                        else if (code == StringTable.GetString2(12518))
                        {
                            sdBase constructionLine = ReadConstructionLine(reader);

                            if (constructionLine != null)
                            {
                                constructionLine.Regen();
                                entities.Add(constructionLine);
                            }
                        }
                        else if (code == StringTable.GetString2(12496))
                        {
                            sdBase lineEntity = ReadLine(reader);

                            if (lineEntity != null)
                            {
                                lineEntity.Regen();
                                entities.Add(lineEntity);
                            }
                        }
                        else if (code == StringTable.GetString2(13942))
                        {
                            sdBase mline = ReadMline(reader);

                            if (mline != null)
                            {
                                entities.Add(mline);
                            }
                        }
                        else if (code == StringTable.GetString2(12456))
                        {
                            sdBase insertEntity = ReadInsert(reader, area);
                            if (insertEntity != null)
                            {
                                // Inserts with no ownerBlock, or whose block has zero blockP
                                // items, are skipped by continue, so they are neither built nor
                                // added.
                                if ((insertEntity as sdInsert).ownerBlock == null)
                                {
                                    continue;
                                }

                                if ((insertEntity as sdInsert).ownerBlock != null && (insertEntity as sdInsert).ownerBlock.blockP.Count == 0)
                                {
                                    continue;
                                }

                                string layerName = insertEntity.LayerName;
                                // The area's active line colour is switched to the insert's colour
                                // before BuildSubEntities runs. If building or regenerating
                                // throws, the insert is dropped but the colour change stays.
                                area.ActiveLineColor.RGBColor = insertEntity.LineColor.RGBColor;
                                try
                                {

                                    insertEntity.LayerName = layerName;

                                    (insertEntity as sdInsert).BuildSubEntities(area);
                                    (insertEntity as IRegenAll).RegenAll();
                                    entities.Add(insertEntity);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else if (code == StringTable.GetString2(12472))
                        {
                            sdBase lwPolyline = ReadLwPolyline(reader);

                            if (lwPolyline != null)
                            {
                                lwPolyline.Regen();
                                entities.Add(lwPolyline);
                            }
                        }
                        else if (code == StringTable.GetString2(12430))
                        {
                            sdBase arc = ReadArc(reader);

                            if (arc != null)
                            {
                                entities.Add(arc);
                                arc.Regen();
                            }
                        }
                        else if (code == StringTable.GetString2(12602))
                        {
                            sdBase dimension = ReadDimension(reader);
                            if (dimension != null)
                            {
                                // The dimension has its bounds updated and is fully regenerated
                                // before ownsBlock is set to true.
                                dimension.UpdateBounds();
                                (dimension as IRegenAll).RegenAll();
                                (dimension as sdDimBase).ownsBlock = true;
                                entities.Add(dimension);
                            }
                        }
                        else if (code == StringTable.GetString2(12440))
                        {
                            sdBase circle = ReadCircle(reader);
                            if (circle != null)
                            {
                                entities.Add(circle);
                            }
                        }
                        else if (code == StringTable.GetString2(12640))
                        {
                            sdBase ellipse = ReadEllipse(reader);
                            if (ellipse != null)
                            {
                                ellipse.UpdateBounds();
                                entities.Add(ellipse);
                            }
                        }
                        else if (code == StringTable.GetString2(12574))
                        {
                            sdBase point = ReadPoint(reader);
                            if (point != null)
                            {
                                point.UpdateBounds();
                                entities.Add(point);
                            }
                        }
                        else if (code == StringTable.GetString2(12624))
                        {
                            sdAttribute attribute = ReadAttribute(reader);

                            if (attribute != null)
                            {
                                // A non-empty Tag overwrites the attribute's Text. An empty Tag
                                // leaves the text as it was read.
                                if (attribute.Tag != "")
                                {
                                    attribute.Text = attribute.Tag;
                                }

                                attribute.RegenAll();
                                entities.Add(attribute);
                            }
                        }
                        else if (code == StringTable.GetString2(12384))
                        {
                            sdBase curve = ReadCurve(reader);
                            if (curve != null)
                            {
                                curve.Regen();
                                entities.Add(curve);
                            }
                        }
                        else if (code == StringTable.GetString2(12658))
                        {
                            // Layouts are read here to advance the reader; nothing is added to
                            // entities.
                            ReadLayout(reader);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {

                // The reader is not closed on this path, and the leader, insert, view, multiline
                // and space-block steps below do not run.
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);

                return entities;
            }
            // Third pass: it runs from wherever the entity pass stopped to the end of the stream,
            // picking up only line styles and layout pages. Every other line is read and ignored.
            try
            {
                while (reader.Peek() > -1)
                {
                    try
                    {
                        code = ReadCleanLine(reader);

                        if (code == StringTable.GetString2(13912))
                        {
                        }
                        else if (code == StringTable.GetString2(13956))
                        {
                            ReadLineStyle(reader);
                        }
                        else if (code == StringTable.GetString2(13980))
                        {
                            ReadLayoutPage(reader);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {

                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);
                return entities;
            }

            // Normal end of reading: the reader is closed and the temporary file is deleted if it
            // exists.
            reader.Close();
            if (File.Exists(tempFileName))
                File.Delete(tempFileName);
            // Inserts that still have no ownerBlock are removed from the returned list.
            for (int entityIndex = 0; entityIndex < entities.Count; entityIndex++)
            {
                if (entities[entityIndex] is sdInsert)
                {
                    sdInsert insert = entities[entityIndex] as sdInsert;
                    if (insert.ownerBlock == null)
                    {
                        entities.Remove(insert);
                    }
                }
            }

            for (int leaderIndex = 0; leaderIndex < Leaders.Count; leaderIndex++)
            {
                // Leaders store only the handle of their annotation, and that handle is looked up
                // in AnnotationsByHandle. Linking waits until here because the annotation entity may
                // come after the leader in the file. A handle with no cached object leaves the
                // leader without an annotation.
                sdBase annotation = AnnotationsByHandle[Leaders[leaderIndex].annotationHandle] as sdBase;

                if (annotation != null)
                {
                    Leaders[leaderIndex].AssignAnnotation(annotation);
                }
            }

            // The active layer name and text style come from values read from the file. If no text
            // style of that name exists, the active text style is left unchanged.
            drawArea.ActiveLayerStr = CurrentLayerName;

            sdTextStyle textStyle = drawArea.TextStyles.Find(CurrentTextStyleName);

            if (textStyle != null)
            {
                drawArea.ActiveTextStyle = textStyle;
            }

            // Both dimension arrow block names of the active dimension style are set to the
            // default arrow, whatever the file set.
            drawArea.ActiveDimStyle.Dimblk1Name = sdDrawArea.ConstantDefaultDimArrow;
            drawArea.ActiveDimStyle.Dimblk2Name = sdDrawArea.ConstantDefaultDimArrow;


            // The first multiline style becomes current only when at least one exists. With none,
            // the current style is left unchanged.
            if (drawArea.MLineTypes.MLineStyles.Count > 0)
            {
                drawArea.currentMultiLineStyle = drawArea.MLineTypes.MLineStyles[0];   // default
            }
            // Views whose ClickCount is 0 have width, height and base scale multiplied by 25.4.
            // For example, a BoxWidth of 10 becomes 254. Views with any other ClickCount are left
            // as read.
            for (int viewIndex = 0; viewIndex < drawArea.GetViewList().Count; viewIndex++)
            {
                if (drawArea.GetViewList()[viewIndex].ClickCount == 0)
                {
                    drawArea.GetViewList()[viewIndex].BoxWidth *= 25.4;
                    drawArea.GetViewList()[viewIndex].BoxHeight *= 25.4;
                    drawArea.GetViewList()[viewIndex].BaseScale *= 25.4;
                }
            }

            // Each multiline was stored under its style name. Its Style is looked up by that name
            // only now, after all passes, so styles read anywhere above can be found, and then the
            // multiline is regenerated.
            IDictionaryEnumerator enumerator = MlinesByStyleName.GetEnumerator();
            while (enumerator.MoveNext())
            {
                sdMline multiLine = enumerator.Value as sdMline;
                multiLine.Style = drawArea.MlineStyles.Find(enumerator.Key as string);

                multiLine.Regen();
            }

            // Children of the space blocks that have a viewport are processed. If the viewport's
            // ClickCount is 0, the child is scaled uniformly by 25.4 with an identity matrix; for
            // example, a point at (2, 3, 0) moves to (50.8, 76.2, 0). Every such child is then
            // added to its viewport's Objects, scaled or not.
            for (int blockIndex = 0; blockIndex < spaceBlocks.Count; blockIndex++)
            {
                sdBlock spaceBlock = spaceBlocks[blockIndex];
                for (int childIndex = 0; childIndex < spaceBlock.Children.Count; childIndex++)
                {
                    if (spaceBlock.Children[childIndex].viewport != null)
                    {
                        if (spaceBlock.Children[childIndex].viewport.ClickCount == 0)
                        {
                            sdMatrix scaleMatrix = new sdMatrix();

                            scaleMatrix.SetIdentity();
                            scaleMatrix.Scale(25.4, 25.4, 25.4);

                            spaceBlock.Children[childIndex].ApplyMatrix(
                                scaleMatrix);
                        }

                        spaceBlock.Children[childIndex].viewport.Objects.Add(
                            spaceBlock.Children[childIndex]);
                    }
                }
            }

            // PendingInserts is cleared here and not at the start, so inserts queued in one call
            // do not carry into the next. On the early-return paths above, this clearing does not
            // happen.
            DeferredEntities.Clear();
            PendingInserts.Clear();

            return entities;
        }

        /// <summary>
        /// Writes DXF group-code/value pairs through writer from the current drawArea state, so
        /// ReadEntities or some other assignment of drawArea must come first. In DXF, group code 9
        /// introduces a header variable name, and the pair after it carries that variable's value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WriteHeader(StreamWriter stream, DxfWriter writer)
        {
            // The group 0 and group 2 pairs open the section before any variable is written.
            writer.WriteStringValue(0, StringTable.GetString2(13996));
            writer.WriteStringValue(2, StringTable.GetString2(14014));
            writer.WriteStringValue(9, StringTable.GetString2(13730));
            // The version string comes from DxfVersion, written under group code 1 after its
            // variable name.
            writer.WriteStringValue(1, DxfVersion);
            writer.WriteStringValue(9, StringTable.GetString2(14030));
            // Fixed integer values follow their variable names here, written under group codes 5
            // and 70.
            writer.WriteIntValue(5, 100000);

            writer.WriteStringValue(9, StringTable.GetString2(14052));
            writer.WriteIntValue(70, 1);

            writer.WriteStringValue(9, StringTable.GetString2(14076));
            writer.WriteIntValue(70, 2);

            writer.WriteStringValue(9, StringTable.GetString2(11132));
            // The line type scale and the point style are taken from the drawing area.
            writer.WriteDoubleValue(40, drawArea.gLineTypeScale);

            writer.WriteStringValue(9, StringTable.GetString2(11152));
            writer.WriteIntValue(70, drawArea.ActivePointStyle);

            // The point size is written negative when the area uses world point size. For example,
            // a size of 5 becomes -5; otherwise it is written as 5.
            double pointSize = drawArea.ActivePointSize;
            if (drawArea.GetUsesWorldPointSize() == true)
            {
                pointSize = -pointSize;
            }

            writer.WriteStringValue(9, StringTable.GetString2(11170));
            writer.WriteDoubleValue(40, pointSize);

            writer.WriteStringValue(9, StringTable.GetString2(14096));
            // Group code 290 is the DXF boolean code, and 1 writes the value as true.
            writer.WriteIntValue(290, 1);

            // The active dimension style appends its own header fields after the variables above
            // and before the closing group 0 pair, which keeps them inside the same section.
            drawArea.ActiveDimStyle.WriteDxfFields(writer);

            // This group 0 pair closes the section that opened with the first pair, so nothing
            // written after it belongs to the header variables.
            writer.WriteStringValue(0, StringTable.GetString2(14120));
        }
    }
}
